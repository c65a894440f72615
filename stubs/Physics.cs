// Stand-in for Unity's 2D physics (axis-aligned BoxCollider2D, Rigidbody2D under gravity stopping on solid
// colliders that have no body, raycasts, overlaps, trigger and collision messages) and the 3D Rigidbody's spin.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        // The exits of a collider come as it is disabled (Physics2D.callbacksOnDisable).
        public override bool enabled
        {
            get => base.enabled;
            set { base.enabled = value; if (!value) Physics2D.Exit(this); }
        }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t is not null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D rb) return rb;
                return null;
            }
        }

        internal virtual (Vector2 min, Vector2 max) Bounds() => (transform.position, transform.position);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        /// <summary>
        /// The box stays axis-aligned whatever the transform's rotation; Unity's BoxCollider2D
        /// turns with its transform.
        /// </summary>
        internal override (Vector2 min, Vector2 max) Bounds()
        {
            Vector3 scale = transform.lossyScale;
            Vector2 center = transform.TransformPoint(offset);
            Vector2 half = new Vector2(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y)) / 2;
            return (center - half, center + half);
        }
    }

    // Friction 0.4 unless a material says otherwise, as Unity's default; two colliders' frictions mix as sqrt(a * b).
    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
    }

    public class Rigidbody2D : Component
    {
        public float mass = 1, gravityScale = 1, drag;
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        internal Vector2 force;

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Force) force += f;
            else velocity += f / mass;
        }

        public void AddRelativeForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) => AddForce(transform.rotation * f, mode);
        /// <summary>
        /// The position is ignored, so no torque results, whereas Unity also spins the body by the
        /// force's offset from its centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector2 f, Vector2 position, ForceMode2D mode = ForceMode2D.Force) => AddForce(f, mode);
    }

    /// <summary>
    /// Unity's RaycastHit2D converts to bool as true on a hit; this stub has no such conversion.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal;
        public float distance;
        public Transform transform => collider?.transform;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Vector2 relativeVelocity;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider2D, Collider2D)> triggers = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        const float Skin = 1e-4f;

        internal static void Reset() { triggers.Clear(); contacts.Clear(); }

        static List<Collider2D> Colliders(int mask = -1) => Engine.objects
            .Where(o => !o.prefab && o.activeInHierarchy && (mask & (1 << o.layer)) != 0)
            .SelectMany(o => o.GetComponents<Collider2D>()).Where(c => c.enabled && !Engine.Dying(c)).ToList();

        static bool Overlap((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b, float skin) =>
            a.min.x < b.max.x - skin && b.min.x < a.max.x - skin && a.min.y < b.max.y - skin && b.min.y < a.max.y - skin;

        internal static void Step(float dt)
        {
            List<Collider2D> all = Colliders();
            // Only colliders with no body count as solid, so two bodies pass through each other,
            // while Unity's dynamic bodies collide with one another.
            List<Collider2D> solids = all.Where(c => !c.isTrigger && c.attachedRigidbody is null).ToList();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            foreach (Rigidbody2D rb in Engine.objects.Where(o => !o.prefab && o.activeInHierarchy).SelectMany(o => o.GetComponents<Rigidbody2D>()).ToList())
            {
                if (dt <= 0) continue;
                Vector2 v = rb.velocity + (gravity * rb.gravityScale + rb.force / rb.mass) * dt;
                rb.force = Vector2.zero;
                v = v / (1 + rb.drag * dt);
                rb.transform.rotation = rb.transform.rotation * Quaternion.Euler(0, 0, rb.angularVelocity * dt);
                List<Collider2D> own = rb.GetComponents<Collider2D>().Where(c => c.enabled && !c.isTrigger).ToList();
                float friction = 0;
                for (int axis = 0; axis < 2; axis++)
                {
                    float move = (axis == 0 ? v.x : v.y) * dt;
                    if (move == 0) continue;
                    Vector3 p = rb.transform.position;
                    if (axis == 0) p.x += move; else p.y += move;
                    rb.transform.position = p;
                    foreach (Collider2D mine in own)
                        foreach (Collider2D other in solids)
                        {
                            var (a, b) = (mine.Bounds(), other.Bounds());
                            if (!Overlap(a, b, Skin)) continue;
                            float push = axis == 0 ? (move > 0 ? b.min.x - a.max.x : b.max.x - a.min.x) : (move > 0 ? b.min.y - a.max.y : b.max.y - a.min.y);
                            if (Mathf.Abs(push) > Mathf.Abs(move) + Skin) continue;
                            p = rb.transform.position;
                            if (axis == 0) p.x += push; else p.y += push;
                            rb.transform.position = p;
                            var key = (mine, other);
                            // Only OnCollisionEnter2D is sent in this stub; no OnCollisionStay2D
                            // or OnCollisionExit2D follows as contacts go on or end, unlike Unity.
                            if (touching.Add(key) && !contacts.Contains(key))
                            {
                                Message(mine, "OnCollisionEnter2D", new Collision2D { collider = other, relativeVelocity = -v });
                                Message(other, "OnCollisionEnter2D", new Collision2D { collider = mine, relativeVelocity = v });
                            }
                            if (axis == 0) v.x = 0; else v.y = 0;
                            if (axis == 1 && push > 0) friction = Mathf.Max(friction, Mathf.Sqrt(Friction(mine) * Friction(other)));
                        }
                }
                // Resting on solid ground, a body slows by friction x its weight.
                v.x = Mathf.MoveTowards(v.x, 0, friction * -gravity.y * rb.gravityScale * dt);
                rb.velocity = v;
            }
            foreach (var key in contacts) if (!touching.Contains(key) && key.Item1.enabled && key.Item2.enabled && Overlap(key.Item1.Bounds(), key.Item2.Bounds(), -Skin)) touching.Add(key);
            contacts = touching;
            Triggers();
        }

        static float Friction(Collider2D c) => c.sharedMaterial is null ? 0.4f : c.sharedMaterial.friction;

        internal static void Exit(Collider2D c)
        {
            foreach (var (a, b) in triggers.Where(p => ReferenceEquals(p.Item1, c) || ReferenceEquals(p.Item2, c)).ToList())
            {
                triggers.Remove((a, b));
                Message(a, "OnTriggerExit2D", b);
                Message(b, "OnTriggerExit2D", a);
            }
        }

        // Trigger messages for pairs of colliders that start or stop overlapping (or are disabled or destroyed).
        internal static void Triggers()
        {
            var now = new HashSet<(Collider2D, Collider2D)>();
            List<Collider2D> all = Colliders();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody2D ra = a.attachedRigidbody, rbb = b.attachedRigidbody;
                    if ((ra is null && rbb is null) || (ra is not null && ReferenceEquals(ra, rbb))) continue;
                    if (Overlap(a.Bounds(), b.Bounds(), 0)) now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            foreach (var (a, b) in now.Except(triggers).ToList())
            {
                if (a.destroyed || b.destroyed) continue;
                Message(a, "OnTriggerEnter2D", b);
                Message(b, "OnTriggerEnter2D", a);
            }
            foreach (var (a, b) in triggers.Except(now).ToList())
            {
                if (a.destroyed || b.destroyed) continue;
                Message(a, "OnTriggerExit2D", b);
                Message(b, "OnTriggerExit2D", a);
            }
            foreach (var (a, b) in now.Intersect(triggers).ToList())
            {
                Message(a, "OnTriggerStay2D", b);
                Message(b, "OnTriggerStay2D", a);
            }
            triggers = now;
        }

        // A message about a collider goes to its own object and to the object of the body it belongs to.
        static void Message(Collider2D to, string message, object arg)
        {
            if (to.destroyed) return;
            var receivers = new List<GameObject> { to.gameObject };
            Rigidbody2D rb = to.attachedRigidbody;
            if (rb is not null && !ReferenceEquals(rb.gameObject, to.gameObject)) receivers.Add(rb.gameObject);
            foreach (GameObject g in receivers)
                foreach (MonoBehaviour m in g.GetComponents<MonoBehaviour>()) if (!m.destroyed) Engine.Send(m, message, arg);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 d = direction.normalized;
            RaycastHit2D best = default;
            float bestT = float.PositiveInfinity;
            foreach (Collider2D c in Colliders(layerMask))
            {
                var (min, max) = c.Bounds();
                float tMin = 0, tMax = distance;
                Vector2 normal = -d;
                bool hit = true;
                for (int axis = 0; axis < 2 && hit; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y, dir = axis == 0 ? d.x : d.y;
                    float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                    if (Mathf.Abs(dir) < 1e-8f) { hit = o >= lo && o <= hi; continue; }
                    float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > tMin) { tMin = t1; normal = axis == 0 ? new Vector2(-Mathf.Sign(dir), 0) : new Vector2(0, -Mathf.Sign(dir)); }
                    tMax = Mathf.Min(tMax, t2);
                    hit = tMin <= tMax;
                }
                if (hit && tMin < bestT)
                {
                    bestT = tMin;
                    best = new RaycastHit2D { collider = c, point = origin + d * tMin, normal = normal, distance = tMin };
                }
            }
            return best;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) =>
            Raycast(start, end - start, (end - start).magnitude, layerMask);

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Colliders(layerMask).Where(c =>
            {
                var (min, max) = c.Bounds();
                Vector2 near = new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
                return (near - point).magnitude <= radius;
            }).ToArray();
    }

    public class Rigidbody : Component
    {
        public float maxAngularVelocity = 7;
        public Vector3 angularVelocity { get; set; }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Vector3 t = transform.rotation * torque;
            // Force and Impulse change the angular velocity here without dividing by the body's
            // inertia, while Unity divides them by it and leaves only Acceleration and
            // VelocityChange undivided.
            float scale = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.deltaTime : 1;
            Vector3 w = angularVelocity + t * scale;
            angularVelocity = w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;
        }
    }
}
