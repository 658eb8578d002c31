// Stand-in for the engine's Physics: box-based queries, the fixed-step simulation and the collision and trigger messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        internal Collision(Collider other, Vector3 relative, ContactPoint[] contacts)
        {
            collider = other; rigidbody = other.attachedRigidbody; relativeVelocity = relative; this.contacts = contacts;
        }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
        public ContactPoint GetContact(int index) => contacts[index];
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;
        const float Skin = 0.01f;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static Dictionary<(int, int), (Collider a, Collider b, bool trigger)> touching = new Dictionary<(int, int), (Collider, Collider, bool)>();

        // ---------------- queries ----------------

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, 0f, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, ray.direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            OverlapCapsule(position, position, radius, layerMask, queryTriggerInteraction);

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Candidates(layerMask, queryTriggerInteraction).Where(c => SegmentDistance(c.Bounds(), point0, point1) <= radius).ToArray();

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            OverlapCapsule(start, end, radius, layerMask, queryTriggerInteraction).Length > 0;

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) ignored.Add(Key(collider1, collider2)); else ignored.Remove(Key(collider1, collider2));
        }

        static (int, int) Key(Object a, Object b)
        {
            int i = a.GetInstanceID(), j = b.GetInstanceID();
            return i < j ? (i, j) : (j, i);
        }

        /// <summary>The enabled colliders on active objects in the mask; triggers unless told to ignore them.</summary>
        static IEnumerable<Collider> Candidates(int mask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (1 << c.gameObject.layer & mask) != 0 && (triggers || !c.isTrigger));
        }

        /// <summary>The nearest box a ray (or, with a radius, a sphere) enters; boxes holding the start are skipped.</summary>
        static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hit, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            hit = default;
            var dir = direction.normalized;
            if (dir.sqrMagnitude == 0f) return false;
            bool found = false;
            foreach (var c in Candidates(mask, q))
                if (c.Bounds().Grow(radius).Ray(origin, dir, out var t, out var n) && t <= maxDistance && (!found || t < hit.distance))
                {
                    hit = new RaycastHit { point = origin + dir * t - n * radius, normal = n, distance = t, collider = c };
                    found = true;
                }
            return found;
        }

        /// <summary>The distance from a segment to a box (convex along the segment, so a ternary search finds it).</summary>
        static float SegmentDistance(Box b, Vector3 p0, Vector3 p1)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (b.Distance(Vector3.LerpUnclamped(p0, p1, m1)) <= b.Distance(Vector3.LerpUnclamped(p0, p1, m2))) hi = m2; else lo = m1;
            }
            return b.Distance(Vector3.LerpUnclamped(p0, p1, (lo + hi) / 2f));
        }

        // ---------------- simulation ----------------

        static bool Dynamic(Rigidbody r) => r != null && !r.isKinematic;
        static bool Awake(Rigidbody r) => Dynamic(r) && !r.asleep;
        static Vector3 Velocity(Rigidbody r) => Dynamic(r) ? r.velocity : Vector3.zero;

        /// <summary>Moves the bodies one fixed step, resolves the contacts, then sends the Enter and Exit messages.</summary>
        public static void Simulate(float step)
        {
            // Only Enter and Exit messages are sent, so unlike in Unity, OnCollisionStay and
            // OnTriggerStay never arrive while a pair keeps touching.
            foreach (var body in Object.FindObjectsOfType<Rigidbody>()) body.Step(step);
            var colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
            var now = new Dictionary<(int, int), (Collider a, Collider b, bool trigger)>();
            var enters = new List<(Collider a, Collider b, object forA, object forB, string name)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    bool trigger = a.isTrigger || b.isTrigger;
                    var key = Key(a, b);
                    // Layers play no part here, so every layer meets every other, unlike Unity,
                    // which also checks its layer collision matrix.
                    if (ra == rb || ignored.Contains(key) || (trigger ? ra == null && rb == null : !Dynamic(ra) && !Dynamic(rb))) continue;
                    Box boxA = a.Bounds(), boxB = b.Bounds();
                    if (!Touch(boxA, boxB, out var normal, out var depth)) continue;
                    now[key] = (a, b, trigger);
                    if (trigger)
                    {
                        if (!touching.ContainsKey(key)) enters.Add((a, b, b, a, "OnTriggerEnter"));
                        continue;
                    }
                    Vector3 va = Velocity(ra), vb = Velocity(rb);
                    if (!touching.ContainsKey(key))
                    {
                        // A new collision carries a single contact point, where Unity may report
                        // several.
                        var point = ContactPointOf(boxA, boxB, normal);
                        enters.Add((a, b,
                            new Collision(b, va - vb, new[] { new ContactPoint { point = point, normal = normal, thisCollider = a, otherCollider = b } }),
                            new Collision(a, vb - va, new[] { new ContactPoint { point = point, normal = -normal, thisCollider = b, otherCollider = a } }),
                            "OnCollisionEnter"));
                    }
                    Resolve(a, b, ra, rb, normal, depth);
                }
            var ended = touching.Where(p => !now.ContainsKey(p.Key)).Select(p => p.Value).ToList();
            touching = now;
            foreach (var (a, b, trigger) in ended)
                if (a != null && b != null)
                {
                    if (trigger) { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); continue; }
                    Vector3 va = Velocity(a.attachedRigidbody), vb = Velocity(b.attachedRigidbody);
                    Send(a, "OnCollisionExit", new Collision(b, va - vb, new ContactPoint[0]));
                    Send(b, "OnCollisionExit", new Collision(a, vb - va, new ContactPoint[0]));
                }
            foreach (var e in enters) { Send(e.a, e.name, e.forA); Send(e.b, e.name, e.forB); }
        }

        static void Send(Collider c, string message, object argument)
        {
            if (c == null) return;
            Host.Message(c.gameObject, message, argument);
            var body = c.attachedRigidbody;
            if (body != null && body.gameObject != c.gameObject) Host.Message(body.gameObject, message, argument);
        }

        /// <summary>
        /// Separating-axis test of two boxes, counting a gap up to the skin as contact. Gives the axis of
        /// least penetration, pointing out of B towards A, and the depth along it (negative for a gap).
        /// </summary>
        static bool Touch(Box a, Box b, out Vector3 normal, out float depth)
        {
            normal = Vector3.up; depth = float.PositiveInfinity;
            var between = a.c - b.c;
            if (between.magnitude > a.h.magnitude + b.h.magnitude + Skin) return false;
            for (int i = 0; i < 15; i++)
            {
                var l = i < 3 ? a.Axis(i) : i < 6 ? b.Axis(i - 3) : Vector3.Cross(a.Axis((i - 6) / 3), b.Axis((i - 6) % 3));
                if (l.sqrMagnitude < 1e-6f) continue;
                l = l.normalized;
                float s = Vector3.Dot(between, l), overlap = a.Radius(l) + b.Radius(l) - Mathf.Abs(s);
                if (overlap < -Skin) return false;
                if (overlap < depth - (i < 6 ? 0f : 1e-3f)) { depth = overlap; normal = s < 0f ? -l : l; }
            }
            return true;
        }

        /// <summary>
        /// A point where the boxes meet: from the smaller box's centre, projected back and forth between
        /// the boxes, then put on the plane midway between their surfaces.
        /// </summary>
        static Vector3 ContactPointOf(Box a, Box b, Vector3 n)
        {
            bool small = a.h.sqrMagnitude <= b.h.sqrMagnitude;
            var p = small ? a.c : b.c;
            for (int i = 0; i < 4; i++) p = small ? a.Closest(b.Closest(p)) : b.Closest(a.Closest(p));
            float plane = (Vector3.Dot(a.c, n) - a.Radius(n) + Vector3.Dot(b.c, n) + b.Radius(n)) / 2f;
            return p + n * (plane - Vector3.Dot(p, n));
        }

        /// <summary>
        /// Wakes a sleeping body touched by a moving one, pushes the awake bodies apart and removes their
        /// approaching velocity, with friction on what slides along the surface.
        /// </summary>
        static void Resolve(Collider a, Collider b, Rigidbody ra, Rigidbody rb, Vector3 n, float depth)
        {
            if (Dynamic(ra) && ra.asleep && Awake(rb) && rb.velocity.sqrMagnitude > 1e-4f) ra.WakeUp();
            if (Dynamic(rb) && rb.asleep && Awake(ra) && ra.velocity.sqrMagnitude > 1e-4f) rb.WakeUp();
            bool ma = Awake(ra), mb = Awake(rb);
            if (depth <= 0f || !(ma || mb)) return;
            float share = ma && mb ? 0.5f : 1f;
            if (ma) ra.transform.position += n * (depth * share);
            if (mb) rb.transform.position -= n * (depth * share);
            Vector3 va = Velocity(ra), vb = Velocity(rb);
            // Bounciness is never read, so an approaching body only stops along the normal and
            // never rebounds, unlike Unity with a bouncy material.
            float approach = -Vector3.Dot(va - vb, n);
            if (approach <= 0f) return;
            float mu = (a.Friction + b.Friction) / 2f, massA = ra != null ? ra.mass : 0f, massB = rb != null ? rb.mass : 0f;
            if (ma) Stop(ra, vb, n, approach * (mb ? massB / Mathf.Max(massA + massB, 1e-6f) : 1f), mu);
            if (mb) Stop(rb, va, -n, approach * (ma ? massA / Mathf.Max(massA + massB, 1e-6f) : 1f), mu);
        }

        /// <summary>Adds a velocity change along the surface normal n and lets friction take up to mu times it from the sliding.</summary>
        static void Stop(Rigidbody r, Vector3 other, Vector3 n, float change, float mu)
        {
            var v = r.velocity + n * change;
            var rel = v - other;
            var slide = rel - n * Vector3.Dot(rel, n);
            r.velocity = v - slide.normalized * Mathf.Min(slide.magnitude, mu * change);
            // Contacts never turn a body, and its spin is only cut by friction, whereas Unity
            // applies contact impulses at the contact point and so can make bodies rotate.
            r.spin *= Mathf.Clamp01(1f - mu);
        }
    }
}
