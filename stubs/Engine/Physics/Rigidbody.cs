// Stand-in for the engine's Rigidbody: a body that Physics.Simulate moves by gravity, queued forces and damping.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public class Rigidbody : Component
    {
        public float mass = 1f, linearDamping, angularDamping = 0.05f;
        public bool useGravity = true, isKinematic;
        /// <summary>
        /// Interpolation and collisionDetectionMode are stored but never read: each step moves a
        /// body in one jump, so a fast body can pass through a thin collider even where Unity's
        /// continuous modes would stop it.
        /// </summary>
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        internal Vector3 velocity, spin, perSecond, instant, torquePerSecond, torqueInstant;
        /// <summary>
        /// Only Sleep sets this, so bodies never fall asleep on their own as Unity's do once they
        /// nearly stop.
        /// </summary>
        internal bool asleep;

        public Vector3 linearVelocity { get => velocity; set { velocity = value; Wake(value); } }
        public Vector3 angularVelocity { get => spin; set { spin = value; Wake(value); } }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => Queue(force, mode, ref perSecond, ref instant);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => Queue(torque, mode, ref torquePerSecond, ref torqueInstant);

        void Queue(Vector3 f, ForceMode mode, ref Vector3 perSec, ref Vector3 now)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: perSec += f / m; break;
                case ForceMode.Acceleration: perSec += f; break;
                case ForceMode.Impulse: now += f / m; break;
                default: now += f; break;
            }
            Wake(f);
        }

        /// <summary>A non-zero push or velocity wakes a sleeping body.</summary>
        void Wake(Vector3 v) { if (v.sqrMagnitude > 0f) asleep = false; }

        /// <summary>Stops the body and clears its velocities and queued forces until it is woken.</summary>
        public void Sleep()
        {
            asleep = true;
            velocity = spin = perSecond = instant = torquePerSecond = torqueInstant = Vector3.zero;
        }

        public void WakeUp() => asleep = false;
        public bool IsSleeping() => asleep;

        /// <summary>One fixed step: gravity, the queued forces, damping, then the move.</summary>
        internal void Step(float dt)
        {
            if (!isKinematic && !asleep)
            {
                if (useGravity) velocity += Physics.gravity * dt;
                velocity = (velocity + perSecond * dt + instant) / (1f + dt * linearDamping);
                spin = (spin + torquePerSecond * dt + torqueInstant) / (1f + dt * angularDamping);
                if (spin.magnitude > 50f) spin = spin.normalized * 50f;
                transform.position += velocity * dt;
                if (spin.sqrMagnitude > 0f)
                    transform.rotation = Quaternion.AngleAxis(spin.magnitude * dt * Mathf.Rad2Deg, spin) * transform.rotation;
            }
            perSecond = instant = torquePerSecond = torqueInstant = Vector3.zero;
        }

        internal override string Describe() => "body at " + position + (asleep ? ", asleep" : "") + (isKinematic ? ", kinematic" : "");
    }
}
