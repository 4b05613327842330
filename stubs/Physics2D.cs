// Stand-in for Unity's 2D physics (UnityEngine): axis-aligned boxes only. Each frame, before Update, bodies fall and
// move by their velocity; a body stops against the solid colliders of objects without a body (OnCollisionEnter2D when
// such a contact begins); a body standing on such a collider loses horizontal speed to Unity's default friction (0.4);
// trigger overlaps send OnTriggerEnter2D and OnTriggerExit2D. No rotation, mass, bounce or body-to-body blocking.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal abstract Vector2 Size { get; }
        /// <summary>
        /// These bounds ignore the transform's scale and any collider offset, unlike Unity, where a
        /// BoxCollider2D's world box grows with the object's scale and shifts by its offset.
        /// </summary>
        internal Vector2 Min => (Vector2)transform.position - Size / 2;
        internal Vector2 Max => (Vector2)transform.position + Size / 2;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = value;
        }
    }

    public class Collision2D
    {
        /// <summary>
        /// This stub's contact record names only the other GameObject, while Unity's Collision2D
        /// also carries the colliders, bodies, contact points and relative velocity.
        /// </summary>
        public GameObject gameObject { get; internal set; }
    }

    public struct RaycastHit2D
    {
        /// <summary>
        /// A hit in this stub records only the collider it struck, while Unity's RaycastHit2D also
        /// reports the hit point, normal, distance and fraction.
        /// </summary>
        public Collider2D collider;
        public Transform transform => collider?.transform;
    }

    public static class LayerMask
    {
        /// <summary>The layer names of the project's settings, by layer index.</summary>
        public static readonly string[] names = new string[32];
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new(0, -9.81f);
        static HashSet<(Collider2D, Collider2D)> contacts = new(), triggers = new();

        static List<Collider2D> Colliders() => Engine.Active().SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

        static bool Overlap(Collider2D a, Collider2D b, float margin = 1e-4f)
        {
            Vector2 aMin = a.Min, aMax = a.Max, bMin = b.Min, bMax = b.Max;
            return aMax.x - bMin.x > margin && bMax.x - aMin.x > margin && aMax.y - bMin.y > margin && bMax.y - aMin.y > margin;
        }

        internal static void Simulate()
        {
            float dt = Time.deltaTime;
            var colliders = Colliders();
            var bodies = colliders.ToDictionary(c => c, c => c.GetComponent<Rigidbody2D>());
            var solids = colliders.Where(c => !c.isTrigger && bodies[c] == null).ToList();
            var newContacts = new HashSet<(Collider2D, Collider2D)>();
            var newTriggers = new HashSet<(Collider2D, Collider2D)>();
            foreach (var c in colliders)
            {
                var body = bodies[c];
                if (body == null) continue;
                body.velocity += gravity * body.gravityScale * dt;
                bool standing = false;
                for (int axis = 0; axis < 2; axis++)
                {
                    var p = body.position;
                    float v = axis == 0 ? body.velocity.x : body.velocity.y;
                    if (axis == 0) p.x += v * dt; else p.y += v * dt;
                    body.position = p;
                    if (c.isTrigger) continue;
                    foreach (var s in solids.Where(s => Overlap(c, s)))
                    {
                        newContacts.Add((c, s));
                        p = body.position;
                        var vel = body.velocity;
                        if (axis == 0)
                        {
                            p.x += v > 0 ? s.Min.x - c.Max.x : s.Max.x - c.Min.x;
                            vel.x = 0;
                        }
                        else
                        {
                            p.y += v > 0 ? s.Min.y - c.Max.y : s.Max.y - c.Min.y;
                            vel.y = 0;
                            standing |= v <= 0;
                        }
                        body.position = p;
                        body.velocity = vel;
                    }
                }
                if (standing)
                {
                    float slowed = Math.Max(0, Math.Abs(body.velocity.x) - 0.4f * gravity.magnitude * body.gravityScale * dt);
                    body.velocity = new Vector2(Math.Sign(body.velocity.x) * slowed, body.velocity.y);
                }
            }
            foreach (var c in colliders.Where(c => bodies[c] != null))
            {
                foreach (var o in colliders)
                {
                    if (o.gameObject != c.gameObject && (c.isTrigger || o.isTrigger) && !(bodies[o] != null && o.id < c.id) && Overlap(c, o))
                    {
                        newTriggers.Add((c, o));
                    }
                }
            }
            foreach (var (a, b) in newContacts.Except(contacts))
            {
                Engine.SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                Engine.SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
            }
            foreach (var (a, b) in newTriggers.Except(triggers)) Tell("OnTriggerEnter2D", a, b);
            foreach (var (a, b) in triggers.Except(newTriggers)) Tell("OnTriggerExit2D", a, b);
            contacts = newContacts;
            triggers = newTriggers;
        }

        static void Tell(string message, Collider2D a, Collider2D b)
        {
            if (a.gameObject.activeInHierarchy) Engine.SendToObject(a.gameObject, message, b);
            if (b.gameObject.activeInHierarchy) Engine.SendToObject(b.gameObject, message, a);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D hit = default;
            float best = float.MaxValue;
            foreach (var c in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                float near = 0, far = distance;
                Vector2 min = c.Min, max = c.Max;
                for (int axis = 0; axis < 2; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? direction.x : direction.y;
                    float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                    if (Math.Abs(d) < 1e-6f)
                    {
                        if (o < lo || o > hi) far = -1;
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < best)
                {
                    best = near;
                    hit.collider = c;
                }
            }
            return hit;
        }
    }
}
