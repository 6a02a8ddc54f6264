/*
 * Drives a car around a loop of waypoints on every physics step. Start collects every descendant
 * of path, in hierarchy order, as the node list and converts topSpeed from km/h to m/s. Each
 * FixedUpdate then steers the front wheels toward the current node, sets motor and brake torque,
 * and moves to the next node once the car is within 10 m of it, wrapping to node 0 after the last.
 * Steering and Drive share the curveBraking flag: Steering sets it when it brakes for a turn, and
 * Drive then leaves that torque and brake alone. Drive also caps the speed and applies fixed km/h
 * limits to stretches of node indices.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Computer car that steers toward the next child of path, runs at full torque, and brakes when too
/// fast for the stretch of track it is on, or for a curve, with the torque eased to 100.
/// </summary>
public class AIDrive : MonoBehaviour
{

    public Transform path;
    /// <summary>
    /// Largest front-wheel steer angle in degrees. The wheels reach it only when the node lies
    /// exactly to the side of the car.
    /// </summary>
    public float steerAngle = 0;
    public float maxMotorTorque;
    /// <summary>
    /// Entered in km/h. Start converts it to m/s once, and Drive compares it against the velocity
    /// in m/s.
    /// </summary>
    public float topSpeed;
    /// <summary>
    /// Curve speed limit in km/h. Unlike topSpeed it stays in km/h, and Steering divides it by 3.6
    /// each time it is used.
    /// </summary>
    public float crizeSpeed;

    public float maxBrakeTorque;

    public WheelCollider wheelFL;
    public WheelCollider wheelFR;
    public WheelCollider wheelRL;
    public WheelCollider wheelRR;

    /// <summary>
    /// Waypoints in the order Start found them. currentNode indexes into this list, and
    /// CheckWayPoint keeps it between 0 and Count - 1.
    /// </summary>
    private List<Transform> nodes;
    private int currentNode = 0;
    private Rigidbody car;
    /// <summary>
    /// Written by Steering and read by Drive within the same step. It is cleared at the start of
    /// every Steering call, so it never carries over from an earlier step.
    /// </summary>
    private bool curveBraking;

    // Start is called before the first frame update
    void Start()
    {
        // GetComponentsInChildren returns path's own Transform plus every descendant, not only
        // direct children, so grandchildren also become nodes. The loop below drops path itself.
        Transform[] pathTransform = path.GetComponentsInChildren<Transform>();
        nodes = new List<Transform>();

        for (int i = 0; i < pathTransform.Length; i++)
        {
            if (pathTransform[i] != path.transform)
            {
                nodes.Add(pathTransform[i]);
            }
        }

        car = GetComponent<Rigidbody>();
        //converting KmH to Mps;
        topSpeed /= 3.6f;
    }
    private void FixedUpdate()
    {
        // Drive runs after Steering and keeps its brake and torque while it brakes for a curve.
        Steering();
        Drive();
        // Runs last, so a node reached in this step is first steered toward in the next step.
        CheckWayPoint();
    }

    /// <summary>
    /// Copies the collider's simulated pose onto its first child, which is taken to be the wheel
    /// mesh. A collider with no children is left unchanged.
    /// </summary>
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
    private void Steering()
    {
        // InverseTransformPoint gives the node's position in the car's local space, so a positive
        // x means the node lies to the right and a negative x means it lies to the left.
        Vector3 relativeVector = transform.InverseTransformPoint(nodes[currentNode].position);
        // x divided by the distance is the sine of the angle to the node, so it lies in [-1, 1].
        // For example, a node 10 m right and 10 m ahead gives 10 / 14.14 = 0.707, so with
        // steerAngle 30 the wheels turn about 21.2 degrees.
        float newSteer = (relativeVector.x / relativeVector.magnitude) * steerAngle;
        wheelFL.steerAngle = newSteer;
        wheelFR.steerAngle = newSteer;
        curveBraking = false;
        // A steer of more than half a degree either way counts as a curve. Anything straighter
        // than that never triggers curve braking.
        if (wheelFL.steerAngle > 0.5f || wheelFL.steerAngle < -0.5f)
        {
            // crizeSpeed is in km/h, so it is converted here; for example, 120 km/h becomes 33.3
            // m/s.
            if (car.velocity.magnitude > crizeSpeed / 3.6f)
            {
                wheelRL.brakeTorque = maxBrakeTorque;
                wheelRR.brakeTorque = maxBrakeTorque;
                wheelFL.brakeTorque = maxBrakeTorque;
                wheelFR.brakeTorque = maxBrakeTorque;
                curveBraking = true;
                // While braking for a curve, every wheel keeps a torque of 100 against the full
                // brake. Drive does not overwrite this torque because curveBraking is set.
                wheelRL.motorTorque = 100;
                wheelRR.motorTorque = 100;
                wheelFL.motorTorque = 100;
                wheelFR.motorTorque = 100;
            }
            else
            {
                wheelRL.motorTorque = maxMotorTorque;
                wheelRR.motorTorque = maxMotorTorque;
                wheelFL.motorTorque = maxMotorTorque;
                wheelFR.motorTorque = maxMotorTorque;

            }
        }
        else
        {
            wheelRL.motorTorque = maxMotorTorque;
            wheelRR.motorTorque = maxMotorTorque;
            wheelFL.motorTorque = maxMotorTorque;
            wheelFR.motorTorque = maxMotorTorque;
        }

    }
    /// <summary>
    /// Sets full brake torque on all four wheels. Only the release branch in Drive sets it back to
    /// zero.
    /// </summary>
    private void ApplyBrake()
    {
        wheelRL.brakeTorque = maxBrakeTorque;
        wheelRR.brakeTorque = maxBrakeTorque;
        wheelFL.brakeTorque = maxBrakeTorque;
        wheelFR.brakeTorque = maxBrakeTorque;
    }
    private void Drive()
    {
        // Full torque here overrides the torque Steering set, except while the car is braking for
        // a curve.
        if (!curveBraking)
        {
            wheelFL.motorTorque = maxMotorTorque;
            wheelFR.motorTorque = maxMotorTorque;
            wheelRL.motorTorque = maxMotorTorque;
            wheelRR.motorTorque = maxMotorTorque;
        }
        // Above topSpeed, the velocity is scaled down to exactly topSpeed while keeping its
        // direction. In that case none of the brake checks below run, so the brake torque stays as
        // Steering or an earlier step left it.
        if (car.velocity.magnitude > topSpeed) //topSpeed check
        {
            car.velocity = car.velocity.normalized * topSpeed;
        }
        else
        {
            // Each node range below gets its own km/h limit; outside every range only a curve over
            // crizeSpeed brakes. The ranges assume the path keeps its current node count and order.
            bool braking = curveBraking;
            //singoli controlli per ogni curva al fine di nodi (su unity) da parte dell'auto
            //curva di nodi [0,4)
            if(currentNode>= 0 && currentNode < 4)
            {
                // braking starts from curveBraking so that the release at the end does not undo
                // Steering's curve brake. The ranges do not overlap, so at most one limit applies
                // per step. Nodes in the gaps, such as 12 to 14, have no limit here. 230 / 3.6 is
                // about 63.9 m/s.
                if (car.velocity.magnitude > 230 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [4, 12)
            if(currentNode >= 4 && currentNode < 12)
            {
                if (car.velocity.magnitude > 180 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [15, 18)
            if(currentNode >= 15 && currentNode < 18)
            {
                if (car.velocity.magnitude > 170 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [21, 25)
            if(currentNode >= 21 && currentNode < 25)
            {
                if (car.velocity.magnitude > 175 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [28, 30)
            if(currentNode >= 28 && currentNode < 30)
            {
                if (car.velocity.magnitude > 180 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [32, 46)
            if(currentNode >= 32 && currentNode < 46)
            {
                if (car.velocity.magnitude > 180 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [46, 49)
            if(currentNode >= 46 && currentNode < 49)
            {
                if (car.velocity.magnitude > 160 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [51, 57)
            if (currentNode >= 51 && currentNode < 57)
            {
                if (car.velocity.magnitude > 150 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [58, 63)
            if (currentNode >= 58 && currentNode < 63)
            {
                if (car.velocity.magnitude > 180 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [65, 75)
            if (currentNode >= 65 && currentNode < 75)
            {
                if (car.velocity.magnitude > 140 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [77, 92)
            if (currentNode >= 77 && currentNode < 92)
            {
                if (car.velocity.magnitude > 180 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [95, 100)
            if (currentNode >= 95 && currentNode < 100)
            {
                if (car.velocity.magnitude > 200 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [106, 114)
            if (currentNode >= 106 && currentNode < 114)
            {
                if (car.velocity.magnitude > 200 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [115, 119)
            if (currentNode >= 115 && currentNode < 119)
            {
                if (car.velocity.magnitude > 200 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [120, 124)
            if (currentNode >= 120 && currentNode < 124)
            {
                if (car.velocity.magnitude > 180 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [124, 128)
            if (currentNode >= 124 && currentNode < 128)
            {
                if (car.velocity.magnitude > 230 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [128, 132)
            if (currentNode >= 128 && currentNode < 132)
            {
                if (car.velocity.magnitude > 220 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [133, 140)
            if (currentNode >= 133 && currentNode < 140)
            {
                if (car.velocity.magnitude > 160 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //curva di nodi [143, 147)
            if (currentNode >= 143 && currentNode < 147)
            {
                // This is the lowest limit: 100 km/h is about 27.8 m/s.
                if (car.velocity.magnitude > 100 / 3.6f)
                {
                    ApplyBrake();
                    braking = true;

                }
            }
            //Rilascio del freno per le curve non sopra
            if (!braking)
            {
                // Reached only when neither Steering nor any node range braked in this step, so
                // any brakes set in earlier steps are released.
                wheelRL.brakeTorque = 0;
                wheelRR.brakeTorque = 0;
                wheelFL.brakeTorque = 0;
                wheelFR.brakeTorque = 0;
            }
        }

        // The wheel meshes are updated after all of this step's torque and steer changes.
        ApplyLocalPositionToVisuals(wheelFL);
        ApplyLocalPositionToVisuals(wheelFR);
        ApplyLocalPositionToVisuals(wheelRL);
        ApplyLocalPositionToVisuals(wheelRR);
    }
    private void CheckWayPoint()
    {
        // Distance is measured in 3D, including height. With the wrap to 0 below, the path is
        // driven as an endless loop. Reading nodes[currentNode] requires path to have at least one
        // node.
        if (Vector3.Distance(transform.position,nodes[currentNode].position) < 10f)
        {

            if (currentNode == nodes.Count - 1)
            {
                currentNode = 0;
            }
            else
            {
                currentNode++;
            }
        }
    }
}
