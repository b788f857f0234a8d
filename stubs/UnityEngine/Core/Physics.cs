// Stand-in for the Unity engine: rigid bodies that move under forces and gravity, resting on box colliders,
// and ray casts against sphere and box colliders. Collisions between bodies are not detected: the host sends them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool autoSimulation { get; set; } = true;

        // Speed lost per second by a body rolling on a surface (the stand-in's rolling friction).
        public static float RollingFriction { get; set; } = 0.6f;

        public static float sleepThreshold { get; set; } = 0.005f;

        // Number of Simulate calls, for hosts and tests.
        public static int SimulationSteps { get; private set; }

        public static void Simulate(float step)
        {
            SimulationSteps++;
            List<Rigidbody> bodies = new List<Rigidbody>(EngineLoop.LiveObjects<Rigidbody>());
            List<BoxCollider> grounds = new List<BoxCollider>();
            foreach (BoxCollider box in EngineLoop.LiveObjects<BoxCollider>())
            {
                if (box.enabled && !box.isTrigger && box.gameObject.activeInHierarchy && (box.attachedRigidbody == null || box.attachedRigidbody.isKinematic))
                {
                    grounds.Add(box);
                }
            }
            foreach (Rigidbody body in bodies)
            {
                if (body.gameObject.activeInHierarchy)
                {
                    body.Integrate(step, grounds);
                }
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider collider in EngineLoop.LiveObjects<Collider>())
            {
                if (!collider.enabled || !collider.gameObject.activeInHierarchy || (layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (collider.Intersect(origin, dir, out float distance, out Vector3 normal) && distance <= best)
                {
                    best = distance;
                    found = true;
                    hitInfo = new RaycastHit { collider = collider, distance = distance, point = origin + dir * distance, normal = normal };
                }
            }
            return found;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }

        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        /// <summary>
        /// Always gives the hit collider's own transform, whereas Unity gives the attached
        /// Rigidbody's transform when the collider has one.
        /// </summary>
        public Transform transform => collider?.transform;
    }

    public class Rigidbody : Component
    {
        private Vector3 velocityValue;
        private bool sleeping;
        private Vector3 pendingVelocityChange;

        public Vector3 velocity { get => velocityValue; set { velocityValue = value; if (value.sqrMagnitude > 0f) sleeping = false; } }

        public Vector3 angularVelocity { get; set; }

        public float mass { get; set; } = 1f;

        public float drag { get; set; }

        public bool useGravity { get; set; } = true;

        public bool isKinematic { get; set; }

        public float maxAngularVelocity { get; set; } = 7f;

        public float maxDepenetrationVelocity { get; set; } = 1e10f;

        /// <summary>
        /// Setting this moves the transform at once, whereas Unity updates the transform from
        /// Rigidbody.position only after the next physics step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }

        /// <summary>
        /// Like position, this writes the transform at once rather than waiting for the next
        /// physics step as Unity does.
        /// </summary>
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
            {
                return;
            }
            switch (mode)
            {
                case ForceMode.Force:
                    pendingVelocityChange += force * (Time.fixedDeltaTime / mass);
                    break;
                case ForceMode.Acceleration:
                    pendingVelocityChange += force * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    pendingVelocityChange += force / mass;
                    break;
                default:
                    pendingVelocityChange += force;
                    break;
            }
            sleeping = false;
        }

        // The torque part is left out: the stand-in moves bodies without spin.
        public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForce(force, ForceMode.Force);

        // An impulse off a sphere's centre also spins it (a solid ball's inertia, no limit); the spin shows only in
        // angularVelocity, since the stand-in moves bodies without spin.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            SphereCollider sphere = GetComponent<SphereCollider>();
            if (mode == ForceMode.Impulse && !isKinematic && sphere != null)
            {
                angularVelocity += Vector3.Cross(position - transform.position, force) / (0.4f * mass * sphere.WorldRadius * sphere.WorldRadius);
            }
        }

        /// <summary>
        /// Jumps the transform to the target at once, whereas Unity's MovePosition carries the body
        /// there during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 target) => transform.position = target;

        public bool IsSleeping() => sleeping;

        public void Sleep()
        {
            sleeping = true;
            velocityValue = Vector3.zero;
            pendingVelocityChange = Vector3.zero;
            angularVelocity = Vector3.zero;
        }

        internal void Integrate(float step, List<BoxCollider> grounds)
        {
            if (isKinematic)
            {
                pendingVelocityChange = Vector3.zero;
                return;
            }
            if (sleeping)
            {
                return;
            }
            velocityValue += pendingVelocityChange;
            pendingVelocityChange = Vector3.zero;
            ConstantForce constant = GetComponent<ConstantForce>();
            if (constant != null && constant.enabled)
            {
                velocityValue += (constant.force + transform.rotation * constant.relativeForce) * (step / mass);
            }
            if (useGravity)
            {
                velocityValue += Physics.gravity * step;
            }
            velocityValue *= Mathf.Clamp01(1f - drag * step);
            Vector3 next = transform.position + velocityValue * step;
            SphereCollider sphere = GetComponent<SphereCollider>();
            bool grounded = false;
            if (sphere != null && sphere.enabled && !sphere.isTrigger)
            {
                foreach (BoxCollider box in grounds)
                {
                    if (box.transform.IsChildOf(transform))
                    {
                        continue;
                    }
                    if (box.SupportSphere(ref next, ref velocityValue, sphere.WorldRadius))
                    {
                        grounded = true;
                    }
                }
            }
            if (grounded)
            {
                float speed = velocityValue.magnitude;
                float slowed = Mathf.Max(0f, speed - Physics.RollingFriction * step);
                velocityValue = speed > 0f ? velocityValue * (slowed / speed) : Vector3.zero;
            }
            transform.position = next;
            // Only a grounded body falls asleep here, and only once half its squared speed drops
            // below a hundredth of sleepThreshold, whereas Unity compares the body's
            // mass-normalised kinetic energy with sleepThreshold itself. With the default 0.005
            // the limit is 0.00005, so a grounded body sleeps below 0.01 per second.
            if (grounded && 0.5f * velocityValue.sqrMagnitude < Physics.sleepThreshold * 0.01f)
            {
                Sleep();
            }
        }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force { get; set; }

        public Vector3 relativeForce { get; set; }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal abstract bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal);
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        public Vector3 center { get; set; }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius;
            Vector3 m = origin - c;
            float b = Vector3.Dot(m, direction);
            float q = Vector3.Dot(m, m) - r * r;
            distance = 0f;
            normal = Vector3.zero;
            // A ray that starts inside the sphere does not hit it, as in the engine.
            if (q <= 0f || b > 0f)
            {
                return false;
            }
            float disc = b * b - q;
            if (disc < 0f)
            {
                return false;
            }
            distance = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
            normal = (origin + direction * distance - c).normalized;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        public Vector3 center { get; set; }

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 half = Vector3.Scale(size * 0.5f, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            Quaternion inverse = Quaternion.Inverse(transform.rotation);
            Vector3 o = inverse * (origin - transform.TransformPoint(center));
            Vector3 d = inverse * direction;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axisHit = 0;
            distance = 0f;
            normal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < -half[axis] || o[axis] > half[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half[axis] - o[axis]) / d[axis];
                float t2 = (half[axis] - o[axis]) / d[axis];
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > near)
                {
                    near = t1;
                    axisHit = axis;
                }
                far = Mathf.Min(far, t2);
                if (near > far || far < 0f)
                {
                    return false;
                }
            }
            if (near < 0f)
            {
                // The ray starts inside the box.
                return false;
            }
            distance = near;
            Vector3 localNormal = Vector3.zero;
            localNormal[axisHit] = d[axisHit] > 0f ? -1f : 1f;
            normal = transform.rotation * localNormal;
            return true;
        }

        // Keeps a sphere from sinking through the top face of this box; answers whether it touches it.
        internal bool SupportSphere(ref Vector3 sphereCenter, ref Vector3 velocity, float radius)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 half = Vector3.Scale(size * 0.5f, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            Quaternion rot = transform.rotation;
            Vector3 local = Quaternion.Inverse(rot) * (sphereCenter - transform.TransformPoint(center));
            if (Mathf.Abs(local.x) > half.x || Mathf.Abs(local.z) > half.z || local.y < -half.y || local.y > half.y + radius + 0.001f)
            {
                return false;
            }
            if (local.y < half.y + radius)
            {
                local.y = half.y + radius;
                sphereCenter = transform.TransformPoint(center) + rot * local;
            }
            Vector3 up = rot * Vector3.up;
            float into = Vector3.Dot(velocity, up);
            if (into < 0f)
            {
                velocity -= up * into;
            }
            return true;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        // The receiver's own collider (filled in by SendMessage) and the other body's.
        public Collider thisCollider { get; set; }

        public Collider otherCollider { get; set; }
    }

    // What the host sends with OnCollisionEnter/Exit: the other body and the contact.
    public class Collision
    {
        private readonly ContactPoint[] contacts;

        public Collision(Collider other, Vector3 contactPoint, Vector3 relativeVelocity)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
            // The single contact always gets Vector3.up as its normal, whatever the shapes,
            // whereas Unity reports the surface normal at each contact point.
            contacts = new[] { new ContactPoint { point = contactPoint, normal = Vector3.up, otherCollider = other } };
        }

        internal void SetReceiver(Collider receiver)
        {
            contacts[0].thisCollider = receiver;
        }

        public Collider collider { get; }

        public GameObject gameObject => collider.gameObject;

        public Rigidbody rigidbody => collider.attachedRigidbody;

        public Vector3 relativeVelocity { get; }

        public ContactPoint GetContact(int index) => contacts[index];
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> names = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        // The project's own layer names, as its project settings would hold them.
        public static void DefineLayer(string layerName, int layer) => names[layerName] = layer;

        public static int NameToLayer(string layerName) => names.TryGetValue(layerName, out int layer) ? layer : -1;
    }
}
