// Stand-in for Unity's physics (UnityEngine): axis-aligned boxes only. Rotation is ignored for
// collision shapes; a capsule or character controller is the box around it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        internal virtual Vector3 Center => transform.position;
        internal virtual Vector3 Half => Vector3.zero;
        internal Vector3 Min => Center - Half;
        internal Vector3 Max => Center + Half;
        internal bool Solid => enabled && !isTrigger && !destroyed && gameObject.activeInHierarchy;

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        internal static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax, float eps) =>
            amin.x < bmax.x - eps && amax.x > bmin.x + eps && amin.y < bmax.y - eps && amax.y > bmin.y + eps && amin.z < bmax.z - eps && amax.z > bmin.z + eps;
        internal Vector3 Closest(Vector3 p) => new Vector3(Mathf.Clamp(p.x, Min.x, Max.x), Mathf.Clamp(p.y, Min.y, Max.y), Mathf.Clamp(p.z, Min.z, Max.z));
        internal static IEnumerable<Collider> Others(GameObject self) => StandIn.Live().Where(g => g.transform.root != self.transform.root)
            .SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled).ToList();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center => transform.position + Vector3.Scale(transform.lossyScale, center);
        internal override Vector3 Half => Abs(Vector3.Scale(transform.lossyScale, size)) / 2;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        internal override Vector3 Center => transform.position + center;
        /// <summary>
        /// Unlike Unity, the capsule's box ignores the transform's scale and always stands along Y,
        /// whatever the capsule's direction.
        /// </summary>
        internal override Vector3 Half => new Vector3(radius, Math.Max(height / 2, radius), radius);
    }

    public class ControllerColliderHit
    {
        public Collider collider; public Vector3 normal;
        public Transform transform => collider.transform;
    }

    /// <summary>Moves, stops against solid boxes, is grounded while standing on one, reports hits and triggers.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        public bool isGrounded { get; private set; }
        HashSet<Collider> inside = new HashSet<Collider>();
        internal override Vector3 Center => transform.position + center;
        internal override Vector3 Half => new Vector3(radius, Math.Max(height / 2, radius), radius);

        /// <summary>
        /// Move returns nothing, where Unity's returns collision flags. It neither climbs steps nor
        /// slides along slopes: each axis simply stops at the edge of the solid box it entered.
        /// </summary>
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            var hits = new List<ControllerColliderHit>();
            bool grounded = false;
            var others = Others(gameObject);
            Vector3 pos = transform.position;
            foreach (int axis in new[] { 0, 2, 1 })
            {
                float d = axis == 0 ? motion.x : axis == 1 ? motion.y : motion.z;
                if (d == 0) continue;
                pos = Set(pos, axis, Get(pos, axis) + d);
                foreach (Collider c in others.Where(c => c.Solid))
                {
                    Vector3 me = pos + center;
                    if (!Overlap(me - Half, me + Half, c.Min, c.Max, 1e-4f)) continue;
                    float edge = d > 0 ? Get(c.Min, axis) - Get(Half, axis) : Get(c.Max, axis) + Get(Half, axis);
                    pos = Set(pos, axis, edge - Get(center, axis));
                    Vector3 n = Set(Vector3.zero, axis, d > 0 ? -1 : 1);
                    if (axis == 1 && d < 0) grounded = true;
                    if (!hits.Any(h => h.collider == c)) hits.Add(new ControllerColliderHit { collider = c, normal = n });
                }
            }
            transform.position = pos;
            isGrounded = grounded;
            foreach (var h in hits) StandIn.Send(gameObject, "OnControllerColliderHit", h, false);
            Physics.Triggers(this, others, inside);
        }

        internal static float Get(Vector3 v, int a) => a == 0 ? v.x : a == 1 ? v.y : v.z;
        internal static Vector3 Set(Vector3 v, int a, float f) { if (a == 0) v.x = f; else if (a == 1) v.y = f; else v.z = f; return v; }
    }

    public class Rigidbody : Component
    {
        bool kinematic;
        public Vector3 velocity;
        public bool useGravity = true, freezeRotation;
        /// <summary>A body that turns kinematic leaves its contacts.</summary>
        public bool isKinematic { get => kinematic; set { kinematic = value; if (value) touching.Clear(); } }
        internal HashSet<Collider> touching = new HashSet<Collider>(), inside = new HashSet<Collider>();
    }

    public struct ContactPoint { public Vector3 point; }
    public class Collision
    {
        public Collider collider; public ContactPoint[] contacts;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit { public Collider collider; }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>One fixed step for every non-kinematic rigidbody: gravity, velocity, stops and collision messages.</summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic) continue;
                Collider me = rb.gameObject.GetComponents<Collider>().FirstOrDefault(c => c.enabled);
                if (me == null) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                var others = Collider.Others(rb.gameObject);
                Vector3 pos = rb.transform.position;
                Vector3 off = me.Center - pos;
                foreach (int axis in new[] { 0, 2, 1 })
                {
                    float d = CharacterController.Get(rb.velocity, axis) * dt;
                    if (d == 0) continue;
                    pos = CharacterController.Set(pos, axis, CharacterController.Get(pos, axis) + d);
                    foreach (Collider c in others.Where(c => c.Solid))
                    {
                        if (!Collider.Overlap(pos + off - me.Half, pos + off + me.Half, c.Min, c.Max, 1e-4f)) continue;
                        float edge = d > 0 ? CharacterController.Get(c.Min, axis) - CharacterController.Get(me.Half, axis) : CharacterController.Get(c.Max, axis) + CharacterController.Get(me.Half, axis);
                        pos = CharacterController.Set(pos, axis, edge - CharacterController.Get(off, axis));
                        rb.velocity = CharacterController.Set(rb.velocity, axis, 0);
                    }
                }
                rb.transform.position = pos;
                Vector3 e = new Vector3(0.05f, 0.05f, 0.05f);
                var now = new HashSet<Collider>(others.Where(c => c.Solid && Collider.Overlap(pos + off - me.Half - e, pos + off + me.Half + e, c.Min, c.Max, 0)));
                var before = new HashSet<Collider>(rb.touching);
                rb.touching = now;
                foreach (Collider c in now)
                {
                    var col = new Collision { collider = c, contacts = new[] { new ContactPoint { point = c.Closest(pos + off) } } };
                    // Collision messages go only to the moving rigidbody's own object, while Unity
                    // also sends them to the object of the collider that was hit.
                    StandIn.Send(rb.gameObject, before.Contains(c) ? "OnCollisionStay" : "OnCollisionEnter", col, false);
                }
                foreach (Collider c in before.Where(c => !now.Contains(c)))
                    StandIn.Send(rb.gameObject, "OnCollisionExit", new Collision { collider = c, contacts = new[] { new ContactPoint { point = c.Closest(pos + off) } } }, false);
                Triggers(me, others, rb.inside);
            }
        }

        /// <summary>
        /// Only OnTriggerEnter is ever sent. Leaving a trigger just forgets it, with no
        /// OnTriggerExit and no OnTriggerStay as Unity sends.
        /// </summary>
        internal static void Triggers(Collider me, IEnumerable<Collider> others, HashSet<Collider> inside)
        {
            foreach (Collider t in others.Where(c => c.isTrigger && c.gameObject.activeInHierarchy).ToList())
            {
                bool over = Collider.Overlap(me.Min, me.Max, t.Min, t.Max, 0);
                if (over && inside.Add(t))
                {
                    StandIn.Send(t.gameObject, "OnTriggerEnter", me, false);
                    StandIn.Send(me.gameObject, "OnTriggerEnter", t, false);
                }
                else if (!over) inside.Remove(t);
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            float best = maxDistance;
            // Trigger colliders are never hit, as if Physics.queriesHitTriggers were false, where
            // Unity's default hits them. The hit carries only its collider, with no point, normal
            // or distance.
            foreach (Collider c in StandIn.Live().SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled && !c.isTrigger))
            {
                Vector3 min = c.Min, max = c.Max, o = ray.origin, d = ray.direction;
                if (Collider.Overlap(o, o, min, max, 0)) continue;
                float t0 = 0, t1 = best;
                bool miss = false;
                for (int a = 0; a < 3 && !miss; a++)
                {
                    float oa = CharacterController.Get(o, a), da = CharacterController.Get(d, a);
                    float lo = CharacterController.Get(min, a), hi = CharacterController.Get(max, a);
                    if (Math.Abs(da) < 1e-8) { miss = oa < lo || oa > hi; continue; }
                    float ta = (lo - oa) / da, tb = (hi - oa) / da;
                    if (ta > tb) (ta, tb) = (tb, ta);
                    t0 = Math.Max(t0, ta); t1 = Math.Min(t1, tb);
                    miss = t0 > t1;
                }
                if (!miss && t0 <= best) { best = t0; hit = new RaycastHit { collider = c }; }
            }
            return hit.collider != null;
        }
    }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { public Vector2 size = new Vector2(1, 1); }
    public struct RaycastHit2D { public Collider2D collider; public Transform transform => collider?.transform; }

    public static class Physics2D
    {
        /// <summary>With a zero direction: the box whose rectangle (world position, size) holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is never read, so a nonzero direction still tests only the origin
            // point against each box, and the box's rotation is ignored.
            foreach (BoxCollider2D b in Object.FindObjectsOfType<BoxCollider2D>())
            {
                if (!b.enabled) continue;
                Vector3 p = b.transform.position, s = Vector3.Scale(b.transform.lossyScale, b.size);
                if (Math.Abs(origin.x - p.x) <= Math.Abs(s.x) / 2 && Math.Abs(origin.y - p.y) <= Math.Abs(s.y) / 2)
                    return new RaycastHit2D { collider = b };
            }
            return default;
        }
    }
}
