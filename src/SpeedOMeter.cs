using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SpeedOMeter : MonoBehaviour
{

    public Rigidbody car;
    private float speed;
    public Text kph;
    // Start is called before the first frame update
    public void Awake()
    {
        //mi prendo l'auto in campo
        car = GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody>();
    }
    void Update()
    {
        // m/s times 3.6 gives km/h, e.g. 25 m/s shows 90 Km/H; the cast truncates.
        speed = car.velocity.magnitude * 3.6f;
        kph.text = ((int)speed) + " Km/H";
    }
}
