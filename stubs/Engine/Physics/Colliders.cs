// Stand-in for the engine's colliders and physics material: each collider is handled as an oriented box in world space.
namespace UnityEngine
{
    public class PhysicsMaterial : Object
    {
        public float dynamicFriction = 0.6f, staticFriction = 0.6f, bounciness;

        public PhysicsMaterial() { }
        public PhysicsMaterial(string name) { this.name = name; }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        PhysicsMaterial shared;
        bool ownMaterial;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public PhysicsMaterial sharedMaterial { get => shared; set { shared = value; ownMaterial = false; } }

        /// <summary>This collider's own material: reading it first makes a copy of the shared one, as the engine does.</summary>
        public PhysicsMaterial material
        {
            get
            {
                if (!ownMaterial || shared == null)
                {
                    var from = shared ?? new PhysicsMaterial("Default");
                    shared = new PhysicsMaterial(from.name + " (Instance)")
                        { dynamicFriction = from.dynamicFriction, staticFriction = from.staticFriction, bounciness = from.bounciness };
                    ownMaterial = true;
                }
                return shared;
            }
            set { shared = value; ownMaterial = true; }
        }

        /// <summary>
        /// Only dynamic friction reaches the contacts, and static friction plays no part, unlike in
        /// Unity.
        /// </summary>
        internal float Friction => shared != null ? shared.dynamicFriction : 0.6f;
        public Vector3 ClosestPoint(Vector3 position) => Bounds().Closest(position);

        internal virtual Box Bounds() => World(Vector3.zero, Vector3.one);

        internal Box World(Vector3 center, Vector3 size)
        {
            var t = transform;
            var r = t.rotation;
            var s = Vector3.Scale(t.lossyScale, size) * 0.5f;
            return new Box
            {
                c = t.TransformPoint(center), x = r * Vector3.right, y = r * Vector3.up, z = r * Vector3.forward,
                h = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)),
            };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Box Bounds() => World(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        /// <summary>
        /// The sphere is handled as the cube around it, so contacts, casts and ClosestPoint reach
        /// into its corners, unlike Unity, which uses the true sphere.
        /// </summary>
        internal override Box Bounds() => World(center, Vector3.one * (2f * radius));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;

        /// <summary>
        /// The capsule becomes a box as long as its height and as wide as its diameter, without the
        /// rounded ends Unity's capsule has.
        /// </summary>
        internal override Box Bounds()
        {
            var size = Vector3.one * (2f * radius);
            size[Mathf.Clamp(direction, 0, 2)] = Mathf.Max(height, 2f * radius);
            return World(center, size);
        }
    }

    /// <summary>An oriented box: centre, unit axes and half extents.</summary>
    internal struct Box
    {
        public Vector3 c, x, y, z, h;

        public Vector3 Axis(int i) => i == 0 ? x : i == 1 ? y : z;

        /// <summary>Half the box's extent along a unit direction.</summary>
        public float Radius(Vector3 l) =>
            Mathf.Abs(Vector3.Dot(x, l)) * h.x + Mathf.Abs(Vector3.Dot(y, l)) * h.y + Mathf.Abs(Vector3.Dot(z, l)) * h.z;

        public Vector3 Closest(Vector3 p)
        {
            var r = c;
            for (int i = 0; i < 3; i++) r += Axis(i) * Mathf.Clamp(Vector3.Dot(p - c, Axis(i)), -h[i], h[i]);
            return r;
        }

        public float Distance(Vector3 p) => (Closest(p) - p).magnitude;
        public Box Grow(float r) { var b = this; b.h += Vector3.one * r; return b; }

        /// <summary>Where a ray from outside enters the box, with the face's outward normal.</summary>
        public bool Ray(Vector3 origin, Vector3 dir, out float enter, out Vector3 normal)
        {
            enter = float.NegativeInfinity; normal = Vector3.zero;
            float exit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                var a = Axis(i);
                float o = Vector3.Dot(origin - c, a), d = Vector3.Dot(dir, a);
                if (Mathf.Abs(d) < 1e-8f) { if (Mathf.Abs(o) > h[i]) return false; continue; }
                float t1 = (-h[i] - o) / d, t2 = (h[i] - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > enter) { enter = t1; normal = d > 0f ? -a : a; }
                exit = Mathf.Min(exit, t2);
            }
            return enter >= 0f && enter <= exit;
        }
    }
}
