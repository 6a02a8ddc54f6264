/*
 * Lets the player browse the cars in CarList before a race. Start resets the stored index to 0 and
 * spawns the first car at the origin. The arrow buttons destroy the shown car, move the index
 * within bounds, save it under "pointer" and spawn the new car. startGame loads "Level", where
 * CameraFollowing reads that index, and Update refreshes the name and info labels every frame from
 * the current index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class SelectCar : MonoBehaviour
{
    public CarList listOfCar;
    public int vehiclePointer;
    public Text carName;
    public Text carInfo;
    // Start is called before the first frame update
    void Start()
    {
        // Every time this scene starts, the selection goes back to the first car, whatever was
        // saved before.
        PlayerPrefs.SetInt("pointer", 0);
       vehiclePointer = PlayerPrefs.GetInt("pointer");
        Instantiate(listOfCar.vehicle[vehiclePointer],
                                             Vector3.zero, Quaternion.identity);
    }
    public void rightButton()
    {
        // Stops at the last prefab so the index never passes the end of the array; leftButton
        // stops at 0 in the same way.
        if (vehiclePointer < listOfCar.vehicle.Length - 1)
        {
            //remove previous car
            Destroy(GameObject.FindGameObjectWithTag("Player"));
            vehiclePointer++;

            // Saved immediately, so whichever car is showing when startGame runs is the one Level
            // spawns. The shown car is found by the Player tag, so every prefab in CarList needs
            // that tag.
            PlayerPrefs.SetInt("pointer", vehiclePointer);
            Instantiate(listOfCar.vehicle[vehiclePointer],
                                                 Vector3.zero, Quaternion.identity);
        }
    }
    public void leftButton()
    {
        if (vehiclePointer > 0)
        {
            //remove previous car
            Destroy(GameObject.FindGameObjectWithTag("Player"));
            vehiclePointer--;
            PlayerPrefs.SetInt("pointer", vehiclePointer);
            Instantiate(listOfCar.vehicle[vehiclePointer],
                                                 Vector3.zero, Quaternion.identity);
        }
    }
    public void startGame()
    {
        SceneManager.LoadScene("Level");
    }

    public void Update()
    {
        if (vehiclePointer == 0)
        {
            carName.text = "Audi R8";
            carInfo.text = "Horesepower\t\t 518HP\nTop Speed\t\t\t 316Km\\h\nAcceleration\t\t 3.9s\nWeight\t\t\t\t 1620Kg\n";
        }
        else if (vehiclePointer == 1)
        {
            carName.text = "Ferrari 458 Italia";
            carInfo.text = "Horesepower\t\t 562HP\nTop Speed\t\t\t 330Km\\h\nAcceleration\t\t 3.4s\nWeight\t\t\t\t 1485Kg\n";
        }
        else if (vehiclePointer == 2)
        {
            carName.text = "Pagani Zonda R";
            carInfo.text = "Horesepower\t\t 740HP\nTop Speed\t\t\t 375Km\\h\nAcceleration\t\t 2.8s\nWeight\t\t\t\t 1070Kg\n";
        }
        else
        {
            // For an index above 2, only the name changes and carInfo keeps the text it last held.
            carName.text = "carname not known";
        }
    }
}
