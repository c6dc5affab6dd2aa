// Stand-in for Unity: simple box physics. Boxes stay axis-aligned; bodies fall under gravity, stop on
// top of static colliders and do not collide with each other.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// These bounds ignore rotation and scale, unlike Unity, which gives the world-space box of
        /// the rotated and scaled collider.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position + center, size);
    }

    public struct Bounds
    {
        public Vector3 min, max;

        public Bounds(Vector3 center, Vector3 size)
        {
            min = center - size / 2;
            max = center + size / 2;
        }

        internal bool Overlaps(Bounds o) =>
            min.x < o.max.x && max.x > o.min.x && min.y < o.max.y && max.y > o.min.y && min.z < o.max.z && max.z > o.min.z;
    }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        public Vector3 linearVelocity { get => velocity; set => velocity = value; }
        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void MovePosition(Vector3 position) => this.position = position;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>True when the ray enters a collider between 0 and maxDistance; a box the ray starts inside is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            Vector3 d = direction.normalized;
            foreach (Collider c in GameObject.Active<Collider>())
            {
                Bounds b = c.bounds;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                if (Slab(origin.x, d.x, b.min.x, b.max.x, ref near, ref far)
                    && Slab(origin.y, d.y, b.min.y, b.max.y, ref near, ref far)
                    && Slab(origin.z, d.z, b.min.z, b.max.z, ref near, ref far)
                    && near >= 0 && near <= far && near <= maxDistance)
                {
                    return true;
                }
            }
            return false;
        }

        static bool Slab(float origin, float dir, float min, float max, ref float near, ref float far)
        {
            if (dir == 0) return origin >= min && origin <= max;
            float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
            near = System.Math.Max(near, System.Math.Min(t1, t2));
            far = System.Math.Min(far, System.Math.Max(t1, t2));
            return true;
        }

        /// <summary>Colliders on the mask's layers that overlap the box; rotation is not applied.</summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            Bounds box = new Bounds(center, halfExtents * 2);
            return GameObject.Active<Collider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.Overlaps(box)).ToArray();
        }

        /// <summary>One step: gravity, motion, landing on static colliders, then OnTriggerEnter for new overlaps.</summary>
        internal static void Step()
        {
            List<Collider> colliders = GameObject.Active<Collider>();
            foreach (Rigidbody rb in GameObject.Active<Rigidbody>())
            {
                // Each frame runs exactly one step of Time.deltaTime = 1/60 s. Unity runs steps of
                // fixedDeltaTime (0.02 s by default) as many times per frame as elapsed time
                // needs.
                if (rb.useGravity) rb.velocity += gravity * Time.deltaTime;
                Vector3 next = rb.position + rb.velocity * Time.deltaTime;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) next.x = rb.position.x;

                Collider body = rb.GetComponent<Collider>();
                if (body != null && rb.velocity.y < 0)
                {
                    Bounds b = body.bounds;
                    float drop = next.y - rb.position.y;
                    foreach (Collider c in colliders.Where(c => !c.isTrigger && c.GetComponent<Rigidbody>() == null))
                    {
                        Bounds s = c.bounds;
                        bool above = b.min.x < s.max.x && b.max.x > s.min.x && b.min.z < s.max.z && b.max.z > s.min.z;
                        if (above && b.min.y >= s.max.y - 0.001f && b.min.y + drop < s.max.y)
                        {
                            drop = s.max.y - b.min.y;
                            rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                        }
                    }
                    next.y = rb.position.y + drop;
                }
                rb.position = next;
            }

            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.bounds.Overlaps(b.bounds)) now.Add((a, b));
                }
            }
            foreach ((Collider a, Collider b) in now.Where(pair => !touching.Contains(pair)).ToList())
            {
                Enter(a, b);
                Enter(b, a);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Enter(Collider self, Collider other)
        {
            if (!self.gameObject.activeInHierarchy) return;
            foreach (MonoBehaviour b in self.gameObject.components.OfType<MonoBehaviour>().ToList()) b.Send("OnTriggerEnter", other);
        }
    }
}
