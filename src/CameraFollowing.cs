/*
 * Spawns the car chosen in the selection scene, then keeps this object chasing and facing it.
 */
using UnityEngine;

public class CameraFollowing : MonoBehaviour
{
    public CarList listOfCar;
    public GameObject startPosition;

    public GameObject Player;
    public GameObject cam;

    public float speed;
    private void Awake()
    {
        Instantiate(listOfCar.vehicle[PlayerPrefs.GetInt("pointer")],
                                              startPosition.transform.position, startPosition.transform.rotation);

        // The spawned prefab must carry the Player tag and have a direct child named cameraPos.
        Player = GameObject.FindGameObjectWithTag("Player");
        cam = Player.transform.Find("cameraPos").gameObject;

    }
    void FixedUpdate()
    {
        // Inside FixedUpdate, deltaTime is the fixed step. With 0.02 and speed 5, the camera
        // covers 10% of the remaining gap each step.
        this.gameObject.transform.position = Vector3.Lerp(transform.position,
                    cam.transform.position, Time.deltaTime * speed);
        this.gameObject.transform.LookAt(Player.gameObject.transform.position);
        
    }


}
