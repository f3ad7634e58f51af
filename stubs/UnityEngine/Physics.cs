// A plain stand-in for the Unity engine: rigidbodies, colliders and a simple physics step.
// No gravity and no contact solver: cars move by their wheels, triggers fire on entry, and
// collisions come from the host's collide command.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    public enum PhysicMaterialCombine { Average, Multiply, Minimum, Maximum }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction, staticFriction, bounciness, dynamicFriction2, staticFriction2;
        public PhysicMaterialCombine frictionCombine, bounceCombine;
        public Vector3 frictionDirection2;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, centerOfMass, inertiaTensor = Vector3.one;
        public float mass = 1, drag, angularDrag = 0.05f;
        public Quaternion inertiaTensorRotation = Quaternion.identity;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;

        /// <summary>Only the part of a force in the car's plane of motion moves it.</summary>
        public void AddForce(Vector3 force)
        {
            Vector3 dv = force * (Time.deltaTime / mass);
            velocity += dv - transform.up * Vector3.Dot(dv, transform.up);
        }

        internal IEnumerable<WheelCollider> Wheels()
        {
            return Host.objects.Where(o => o.activeInHierarchy && IsBelow(o.transform))
                .Select(o => o.GetComponent<WheelCollider>()).Where(w => w != null);
        }

        bool IsBelow(Transform t)
        {
            for (Transform p = t.parent; p != null; p = p.parent) if (p == transform) return true;
            return false;
        }

        /// <summary>One fixed step: a car moves by its wheels, anything else by its velocity.</summary>
        internal void Step(float dt)
        {
            var wheels = Wheels().ToList();
            if (wheels.Count > 0)
            {
                float speed = Vector3.Dot(velocity, transform.forward);
                float brake = 0;
                foreach (WheelCollider w in wheels)
                {
                    speed += w.motorTorque / w.radius / mass * dt;
                    brake += Math.Abs(w.brakeTorque) / w.radius / mass * dt;
                }
                speed = Mathf.MoveTowards(speed, 0, brake);
                speed *= Math.Max(0, 1 - drag * dt);
                var steering = wheels.Where(w => w.steerAngle != 0).ToList();
                float[] z = wheels.Select(w => transform.InverseTransformPoint(w.transform.position).z).ToArray();
                float wheelbase = z.Max() - z.Min();
                if (steering.Count > 0 && wheelbase > 0)
                {
                    float angle = steering.Average(w => w.steerAngle) * Mathf.Deg2Rad;
                    float turn = speed * Mathf.Tan(angle) / wheelbase * dt * Mathf.Rad2Deg;
                    transform.rotation = Quaternion.AngleAxis(turn, transform.up) * transform.rotation;
                }
                velocity = transform.forward * speed;
                foreach (WheelCollider w in wheels) w.rpm = speed / (2 * Mathf.PI * w.radius) * 60;
            }
            transform.position += velocity * dt;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public PhysicMaterial material, sharedMaterial;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        internal bool Contains(Vector3 point)
        {
            Vector3 p = transform.InverseTransformPoint(point) - center;
            return Math.Abs(p.x) <= size.x / 2 && Math.Abs(p.y) <= size.y / 2 && Math.Abs(p.z) <= size.z / 2;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool smoothSphereCollisions;
    }

    public struct JointSpring
    {
        public float spring, damper, targetPosition;
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness;
    }

    public struct WheelHit
    {
        public Vector3 point;
        public float forwardSlip, sidewaysSlip;
    }

    /// <summary>Always grounded; reports no slip.</summary>
    public class WheelCollider : Collider
    {
        public float mass = 20, radius = 0.5f, suspensionDistance = 0.1f, motorTorque, brakeTorque, steerAngle;
        public float rpm { get; internal set; }
        public Vector3 center;
        public JointSpring suspensionSpring;
        public WheelFrictionCurve forwardFriction, sidewaysFriction;
        public bool isGrounded { get { return true; } }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = new WheelHit { point = transform.TransformPoint(center) - transform.up * radius };
            return true;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>Hits nothing: the stand-in has no scene geometry queries.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return false; }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
        {
            hit = new RaycastHit();
            return false;
        }

        internal static readonly HashSet<(Rigidbody, BoxCollider)> inside = new HashSet<(Rigidbody, BoxCollider)>();

        internal static void Step(float dt)
        {
            var bodies = Host.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null).ToList();
            foreach (Rigidbody r in bodies) r.Step(dt);
            var triggers = Host.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<BoxCollider>()).Where(b => b.isTrigger && !b.destroyed).ToList();
            foreach (Rigidbody r in bodies)
                foreach (BoxCollider box in triggers)
                {
                    bool now = box.Contains(r.transform.position);
                    if (now && inside.Add((r, box))) Host.SendAll(r.gameObject, "OnTriggerEnter", box);
                    else if (!now) inside.Remove((r, box));
                }
        }
    }
}
