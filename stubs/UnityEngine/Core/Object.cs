// Stand-in for Unity's Object: identity, name, destroy-aware null checks, Destroy, Instantiate and Find over loaded scenes.
using System;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;

        private readonly int instanceId = ++nextInstanceId;
        private string objectName = "";
        internal bool isDestroyed;
        internal bool destroyQueued;

        /// <summary>
        /// Reading the name of a destroyed object still returns it here, unlike Unity, which
        /// throws.
        /// </summary>
        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return objectName;
        }

        internal virtual void SetName(string value)
        {
            objectName = value;
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        internal static bool IsNull(Object o)
        {
            return o is null || o.isDestroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return isDestroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            EngineHost.Destroy(obj, false);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineHost.Destroy(obj, true);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            EngineHost.DontDestroyOnLoad(target);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Instantiate(original, null, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Instantiate(original, parent, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Cloner.Instantiate(original, parent, true, position, rotation);
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = EngineHost.FindObjects(type, false, true);
            return found.Length > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return EngineHost.FindObjects(type, false, false);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            Object[] found = EngineHost.FindObjects(typeof(T), includeInactive, false);
            T[] result = new T[found.Length];
            Array.Copy(found, result, found.Length);
            return result;
        }
    }
}
