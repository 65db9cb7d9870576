// Stand-in for Unity's colliders, CharacterController and Rigidbody: world bounds from the transform for physics queries; a controller's moves that stop at walls and stand on floors.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.m_Parent)
                {
                    Rigidbody body = t.m_GameObject.GetComponent<Rigidbody>();
                    if (!(body is null))
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                GetWorldBounds(out Vector3 min, out Vector3 max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        /// <summary>
        /// Clamps the point into the world bounding box, so for a sphere or a rotated box it can
        /// give a point off the collider, unlike Unity, which uses the collider's own shape.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position)
        {
            GetWorldBounds(out Vector3 min, out Vector3 max);
            return Vector3.Min(Vector3.Max(position, min), max);
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Physics.CastOne(this, ray.origin, ray.direction, maxDistance, out hitInfo);
        }

        internal virtual void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.zero;
        }

        internal virtual void GetWorldBounds(out Vector3 min, out Vector3 max)
        {
            GetLocalBox(out Vector3 center, out Vector3 size);
            Transform t = transform;
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + new Vector3((i & 1) == 0 ? -size.x : size.x, (i & 2) == 0 ? -size.y : size.y, (i & 4) == 0 ? -size.z : size.z) * 0.5f;
                Vector3 p = t.TransformPoint(corner);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        internal override void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = this.center;
            size = this.size;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        internal override void GetWorldBounds(out Vector3 min, out Vector3 max)
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            Vector3 c = transform.TransformPoint(center);
            Vector3 extents = new Vector3(r, r, r);
            min = c - extents;
            max = c + extents;
        }
    }

    public class CharacterController : Collider
    {
        private const float SkinWidth = 0.08f;

        public float height { get; set; } = 2f;

        public float radius { get; set; } = 0.5f;

        public Vector3 center { get; set; }

        /// <summary>
        /// Each read probes a thin slab at the box's bottom against other solid colliders, unlike
        /// Unity, where isGrounded reports whether the last Move touched ground below.
        /// </summary>
        public bool isGrounded
        {
            get
            {
                GetWorldBounds(out Vector3 min, out Vector3 max);
                Vector3 probeMin = new Vector3(min.x, min.y - SkinWidth - 0.02f, min.z);
                Vector3 probeMax = new Vector3(max.x, min.y + SkinWidth, max.z);
                Transform self = transform;
                foreach (Collider c in EngineHost.colliders)
                {
                    if (c.isTrigger || c.transform.IsInside(self) || !Physics.Queryable(c, ~(1 << 2), QueryTriggerInteraction.Ignore))
                    {
                        continue;
                    }
                    c.GetWorldBounds(out Vector3 cMin, out Vector3 cMax);
                    if (Physics.Overlaps(probeMin, probeMax, cMin, cMax))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public float stepOffset { get; set; } = 0.3f;

        // The move in its plainest form: across, unless a collider newly touched stands higher than a step; then up or down, the
        // feet standing on the highest top they touch: a new one within a step of where they were (a step up, or the ground fallen
        // onto), or one already touched no higher than the feet (the ground stood on; not a thing the body was set down inside).
        public void Move(Vector3 motion)
        {
            // Unlike Unity, whose Move sweeps a capsule, slides along what it hits and returns
            // CollisionFlags, this moves the bounding box without sweeping, drops all horizontal
            // motion when blocked and returns nothing.
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return;
            }
            Vector3 start = transform.position;
            GetWorldBounds(out Vector3 min, out _);
            float feet = min.y;
            List<Collider> touching = Touching();
            transform.position = start + new Vector3(motion.x, 0f, motion.z);
            foreach (Collider c in Touching())
            {
                c.GetWorldBounds(out _, out Vector3 top);
                if (!touching.Contains(c) && top.y > feet + stepOffset)
                {
                    transform.position = start;
                    break;
                }
            }
            transform.position += new Vector3(0f, motion.y, 0f);
            float floor = float.NegativeInfinity;
            foreach (Collider c in Touching())
            {
                c.GetWorldBounds(out _, out Vector3 top);
                if (top.y <= feet + (touching.Contains(c) ? 0.01f : stepOffset))
                {
                    floor = Mathf.Max(floor, top.y);
                }
            }
            if (floor > feet + motion.y)
            {
                Vector3 position = transform.position;
                transform.position = new Vector3(position.x, start.y + floor - feet, position.z);
            }
        }

        // The solid colliders the body overlaps, its own children's aside.
        private List<Collider> Touching()
        {
            GetWorldBounds(out Vector3 min, out Vector3 max);
            var result = new List<Collider>();
            foreach (Collider c in EngineHost.colliders)
            {
                if (c != this && !c.transform.IsInside(transform) && Physics.Queryable(c, ~(1 << 2), QueryTriggerInteraction.Ignore))
                {
                    c.GetWorldBounds(out Vector3 cMin, out Vector3 cMax);
                    if (Physics.Overlaps(min, max, cMin, cMax))
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        internal override void GetWorldBounds(out Vector3 min, out Vector3 max)
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
            float half = Mathf.Max(height * Mathf.Abs(scale.y) * 0.5f, r);
            Vector3 c = transform.TransformPoint(center);
            Vector3 extents = new Vector3(r, half, r);
            min = c - extents;
            max = c + extents;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }

        public bool detectCollisions { get; set; } = true;

        public Vector3 velocity { get; set; }

        /// <summary>
        /// Adds force times the fixed timestep straight to velocity, ignoring mass and force mode,
        /// unlike Unity's default mode, which divides by mass.
        /// </summary>
        public void AddForce(Vector3 force)
        {
            velocity += force * Time.fixedDeltaTime;
        }
    }
}
