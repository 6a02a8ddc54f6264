// A stand-in for the Unity engine's physics: no collisions or grip, only enough for driving to
// have an effect.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
    }

    public class WheelCollider : Component
    {
        public float steerAngle;
        public float motorTorque;
        public float brakeTorque;
        public float radius = 0.5f;

        /// <summary>
        /// The collider's position, and its rotation turned by steerAngle about its up axis.
        /// </summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation * Quaternion.Euler(0, steerAngle, 0);
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Degrees of heading a metre driven per degree of mean wheel angle: a 2.5 m wheelbase with
        /// half the wheels steering.
        /// </summary>
        private const float turnPerMetre = 1 / 1.25f;

        /// <summary>
        /// Each body's wheels speed it along its forward axis and brake it, never past a stop; it
        /// turns with their steer angle in proportion to its speed, then moves along its heading.
        /// </summary>
        public static void Simulate(float step)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                Transform transform = body.transform;
                float speed = Vector3.Dot(body.velocity, transform.rotation * Vector3.forward);
                float force = 0;
                float brake = 0;
                float steer = 0;
                WheelCollider[] wheels = body.GetComponentsInChildren<WheelCollider>();
                foreach (WheelCollider wheel in wheels)
                {
                    force += wheel.motorTorque / wheel.radius;
                    brake += wheel.brakeTorque / wheel.radius;
                    steer += wheel.steerAngle / wheels.Length;
                }
                speed += force / body.mass * step;
                speed = Math.Sign(speed) * Math.Max(0, Math.Abs(speed) - brake / body.mass * step);
                transform.rotation = transform.rotation * Quaternion.Euler(0, steer * turnPerMetre * speed * step, 0);
                body.velocity = transform.rotation * Vector3.forward * speed;
                transform.position = transform.position + body.velocity * step;
            }
        }
    }
}
