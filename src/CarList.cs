using UnityEngine;

/// <summary>
/// Holds the car prefabs, indexed by the saved pointer.
/// </summary>
public class CarList : MonoBehaviour
{
    public GameObject[] vehicle;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
