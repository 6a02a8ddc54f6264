/*
 * Pauses and resumes play with Escape by showing or hiding pauseUI and setting Time.timeScale to 0
 * or 1. pauseGame is static, so every Menu shares it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
    public static bool pauseGame = false;
    public GameObject pauseUI;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (pauseGame)
            {
                Resume();
            }
            else
            {
                Pause();
            }
        }
    }
    public void Resume()
    {
        pauseUI.SetActive(false);
        Time.timeScale = 1;

        pauseGame = false;
    }
    public void Pause()
    {
        pauseUI.SetActive(true);
        Time.timeScale = 0;

        pauseGame = true;
    }
    public void Home()
    {
        // timeScale carries over into the next scene, so it is reset to 1 before carSelect loads.
        Resume();
        SceneManager.LoadScene("carSelect");
    }
    public void Quit()
    {
        Application.Quit();
    }
}
