// Stand-in for Unity's physics queries: rays, spheres and boxes tested against enabled colliders' world bounds; trigger enter/exit found each fixed step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return m_Origin; }
        }

        public Vector3 direction
        {
            get { return m_Direction; }
        }
    }

    public struct RaycastHit
    {
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;
        private Collider m_Collider;

        internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
        {
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
            m_Collider = collider;
        }

        public Vector3 point
        {
            get { return m_Point; }
        }

        public Vector3 normal
        {
            get { return m_Normal; }
        }

        public float distance
        {
            get { return m_Distance; }
        }

        public Collider collider
        {
            get { return m_Collider; }
        }

        public Transform transform
        {
            get { return m_Collider is null ? null : m_Collider.transform; }
        }
    }

    public struct LayerMask
    {
        private static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        private static readonly string[] names = new string[32];

        private int m_Mask;

        static LayerMask()
        {
            ResetLayers();
        }

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>
        /// A name not yet known is given the first free layer from 8 upward and kept, so this and
        /// GetMask register new layers; Unity returns -1 for an undefined layer name, and its
        /// GetMask leaves such a name out.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == layerName)
                {
                    return i;
                }
            }
            for (int i = 8; i < names.Length; i++)
            {
                if (names[i] == "")
                {
                    names[i] = layerName;
                    return i;
                }
            }
            return -1;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < names.Length ? names[layer] : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        internal static void ResetLayers()
        {
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = i < builtIn.Length ? builtIn[i] : "";
            }
        }
    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);

        private static Dictionary<long, Collider[]> contacts = new Dictionary<long, Collider[]>();

        /// <summary>
        /// This is fixed and read-only here; Unity's gravity starts at this same value but can be
        /// set.
        /// </summary>
        public static Vector3 gravity
        {
            get { return new Vector3(0f, -9.81f, 0f); }
        }

        // The stand-in's colliders read their transforms as they are, so there is nothing to sync.
        public static void SyncTransforms()
        {
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, out _);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction, out _);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(origin, direction, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal, out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, ray.direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Cast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return OverlapSphere(position, radius, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in EngineHost.colliders)
            {
                if (Queryable(c, layerMask, queryTriggerInteraction) && SphereTouches(c, position, radius))
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            foreach (Collider c in EngineHost.colliders)
            {
                if (Queryable(c, layerMask, queryTriggerInteraction) && SphereTouches(c, position, radius))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The rotated query box is widened to its axis-aligned bounds and compared with each
        /// collider's bounds, so it can find colliders that Unity's exact oriented-box test would
        /// not.
        /// </summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x, (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z);
                Vector3 p = center + orientation * corner;
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            List<Collider> result = new List<Collider>();
            foreach (Collider c in EngineHost.colliders)
            {
                if (Queryable(c, layerMask, QueryTriggerInteraction.UseGlobal))
                {
                    c.GetWorldBounds(out Vector3 cmin, out Vector3 cmax);
                    if (Overlaps(min, max, cmin, cmax))
                    {
                        result.Add(c);
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// UseGlobal counts as Collide here, which matches Unity only while its queriesHitTriggers
        /// setting keeps its default of true.
        /// </summary>
        internal static bool Queryable(Collider c, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Active(c) && (layerMask & (1 << c.m_GameObject.layer)) != 0 && !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore);
        }

        private static bool Active(Collider c)
        {
            return !c.isDestroyed && c.enabled && c.m_GameObject.activeInHierarchy;
        }

        private static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in EngineHost.colliders)
            {
                if (Queryable(c, layerMask, queryTriggerInteraction) && CastOne(c, origin, direction, best, out RaycastHit hit))
                {
                    best = hit.distance;
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Each collider is tested as its axis-aligned world box, so spheres, capsules and rotated
        /// boxes are hit where that box is, and the normal is always along one box axis, unlike
        /// Unity, which casts against the real shape.
        /// </summary>
        internal static bool CastOne(Collider c, Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            float length = direction.magnitude;
            if (length < 1e-8f || maxDistance < 0f)
            {
                return false;
            }
            Vector3 d = direction / length;
            c.GetWorldBounds(out Vector3 min, out Vector3 max);
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = Axis(origin, i);
                float di = Axis(d, i);
                float lo = Axis(min, i);
                float hi = Axis(max, i);
                if (Math.Abs(di) < 1e-12f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / di;
                float t2 = (hi - o) / di;
                float s = -1f;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                    s = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    axis = i;
                    sign = s;
                }
                if (t2 < tMax)
                {
                    tMax = t2;
                }
                if (tMin > tMax)
                {
                    return false;
                }
            }
            if (axis < 0 || tMin < 0f || tMin > maxDistance)
            {
                return false;
            }
            Vector3 normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
            hitInfo = new RaycastHit(origin + d * tMin, normal, tMin, c);
            return true;
        }

        private static float Axis(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }

        /// <summary>
        /// Distance is measured to the collider's axis-aligned world box rather than its real
        /// shape, so near the corners of round or rotated colliders this reports contact that Unity
        /// would not.
        /// </summary>
        private static bool SphereTouches(Collider c, Vector3 center, float radius)
        {
            c.GetWorldBounds(out Vector3 min, out Vector3 max);
            Vector3 closest = Vector3.Min(Vector3.Max(center, min), max);
            return (closest - center).sqrMagnitude <= radius * radius;
        }

        internal static bool Overlaps(Vector3 aMin, Vector3 aMax, Vector3 bMin, Vector3 bMax)
        {
            return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z;
        }

        /// <summary>
        /// Bodies only move by their velocity here, with no gravity, drag or collision response
        /// applied, unlike Unity's physics step.
        /// </summary>
        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody body in EngineHost.rigidbodies.ToArray())
            {
                if (!body.isDestroyed && !body.isKinematic && body.m_GameObject.activeInHierarchy && body.velocity != Vector3.zero)
                {
                    body.transform.position += body.velocity * dt;
                }
            }
            DetectTriggers();
        }

        private static bool IsMover(Collider c)
        {
            if (c is CharacterController)
            {
                return true;
            }
            Rigidbody body = c.attachedRigidbody;
            return !(body is null) && body.detectCollisions;
        }

        /// <summary>
        /// Only trigger enter and exit are found, from world-box overlap between a mover and a
        /// collider where either is a trigger; Unity also sends OnTriggerStay each step and
        /// collision messages for non-trigger pairs, which never happen here.
        /// </summary>
        private static void DetectTriggers()
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider c in EngineHost.colliders)
            {
                if (Active(c))
                {
                    live.Add(c);
                }
            }
            Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
            foreach (Collider mover in live)
            {
                if (!IsMover(mover))
                {
                    continue;
                }
                mover.GetWorldBounds(out Vector3 aMin, out Vector3 aMax);
                foreach (Collider other in live)
                {
                    if (ReferenceEquals(other.m_GameObject, mover.m_GameObject) || !(mover.isTrigger || other.isTrigger))
                    {
                        continue;
                    }
                    long key = Key(mover, other);
                    if (now.ContainsKey(key))
                    {
                        continue;
                    }
                    other.GetWorldBounds(out Vector3 bMin, out Vector3 bMax);
                    if (Overlaps(aMin, aMax, bMin, bMax))
                    {
                        now[key] = other.isTrigger ? new[] { other, mover } : new[] { mover, other };
                    }
                }
            }
            Dictionary<long, Collider[]> before = contacts;
            contacts = now;
            foreach (KeyValuePair<long, Collider[]> pair in now)
            {
                if (!before.ContainsKey(pair.Key))
                {
                    Notify(pair.Value[0], pair.Value[1], EngineHost.Message.OnTriggerEnter);
                    Notify(pair.Value[1], pair.Value[0], EngineHost.Message.OnTriggerEnter);
                }
            }
            foreach (KeyValuePair<long, Collider[]> pair in before)
            {
                if (!now.ContainsKey(pair.Key) && !pair.Value[0].isDestroyed && !pair.Value[1].isDestroyed)
                {
                    Notify(pair.Value[0], pair.Value[1], EngineHost.Message.OnTriggerExit);
                    Notify(pair.Value[1], pair.Value[0], EngineHost.Message.OnTriggerExit);
                }
            }
        }

        private static long Key(Collider a, Collider b)
        {
            long x = a.GetInstanceID();
            long y = b.GetInstanceID();
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }

        private static void Notify(Collider receiver, Collider other, EngineHost.Message message)
        {
            GameObject go = receiver.m_GameObject;
            if (go.isDestroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.isDestroyed)
                {
                    EngineHost.Send(mb, message, other);
                }
            }
        }

        internal static void ResetState()
        {
            contacts = new Dictionary<long, Collider[]>();
        }
    }
}
