/*
 * Drives the player car from input on every physics step. Each AxleInfo, set in the inspector,
 * marks a pair of wheels as steered, driven or both. FixedUpdate scales steer angle and torque by
 * the input axes, applies the handbrake to driven axles and updates the wheel meshes. It then caps
 * the speed at topSpeed, which Start converts from km/h to m/s.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AxleInfo
{
    public WheelCollider leftWheel;
    public WheelCollider rightWheel;
    public bool motor;
    public bool steering;
}
public class Drive : MonoBehaviour
{
    private Rigidbody car;
    public List<AxleInfo> axleInfos;
    public float maxMotorTorque;
    public float topSpeed;
    public float maxSteeringAngle;
    public float brakeTorque;
    private float handBrake = 0;

    private void Start()
    {
        car = GetComponent<Rigidbody>();
       topSpeed /= 3.6f;
    }
    public void ApplyLocalPositionToVisuals(WheelCollider collider)
    {
        if (collider.transform.childCount == 0)
        {
            return;
        }

        Transform visualWheel = collider.transform.GetChild(0);

        Vector3 position;
        Quaternion rotation;
        collider.GetWorldPose(out position, out rotation);

        visualWheel.transform.position = position;
        visualWheel.transform.rotation = rotation;
    }
    public void FixedUpdate()
    {

        // The input axes run from -1 to 1, so a negative Vertical gives reverse torque.
        float motor = maxMotorTorque * Input.GetAxis("Vertical");
        float steering = maxSteeringAngle * Input.GetAxis("Horizontal");
        // Brake torque is full while Space is held and zero otherwise. It is applied only to motor
        // axles.
        handBrake = Input.GetKey(KeyCode.Space) ? brakeTorque : 0f;
      
        foreach (AxleInfo axleInfo in axleInfos)
        {
            if (axleInfo.steering)
            {
                axleInfo.leftWheel.steerAngle = steering;
                axleInfo.rightWheel.steerAngle = steering;
            }
            if (axleInfo.motor)
            {
                axleInfo.leftWheel.motorTorque = motor;
                axleInfo.rightWheel.motorTorque = motor;
                axleInfo.leftWheel.brakeTorque = handBrake;
                axleInfo.rightWheel.brakeTorque = handBrake;
                
            }

            ApplyLocalPositionToVisuals(axleInfo.leftWheel);
            ApplyLocalPositionToVisuals(axleInfo.rightWheel);
        }
        // This loop runs after the first one, so any steering axle ends every step with no brake
        // torque, even if it is also a motor axle.
        foreach (AxleInfo axleInfo in axleInfos)
        {
            if (axleInfo.steering)
            {
                axleInfo.leftWheel.brakeTorque = 0;
                axleInfo.rightWheel.brakeTorque = 0;
            }
        }
        //topSpeed checker
        if (car.velocity.magnitude > topSpeed)
        {
            car.velocity = car.velocity.normalized * topSpeed;
        }
    }


}
