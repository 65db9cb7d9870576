// Stand-in only (not a Unity API): Instantiate's copying - GameObject hierarchies with their components, fields copied by reflection, references inside the copy remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, bool> plainStructs = new Dictionary<Type, bool>();

        public static T Instantiate<T>(T original, Transform parent, bool hasPose, Vector3 position, Quaternion rotation) where T : Object
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (source is null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so)
                {
                    EngineHost.InitScriptableObject(so);
                }
                return (T)copy;
            }
            EngineHost.BeginSuspend();
            try
            {
                GameObject root = CopyTree(source, map);
                root.name = source.name + "(Clone)";
                if (parent is null)
                {
                    root.transform.SetPositionAndRotation(source.transform.position, source.transform.rotation);
                }
                else
                {
                    root.transform.SetParent(parent, false);
                }
                if (hasPose)
                {
                    root.transform.SetPositionAndRotation(position, rotation);
                }
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, map);
                    }
                }
                return (T)map[original];
            }
            finally
            {
                EngineHost.EndSuspend();
            }
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            Transform from = source.transform;
            if (from is RectTransform)
            {
                copy.AddComponent<RectTransform>();
                CopyFields(from, copy.transform, map);
            }
            Transform to = copy.transform;
            map[from] = to;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.isDestroyed)
                {
                    continue;
                }
                Component added = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                if (c is Behaviour b)
                {
                    ((Behaviour)added).m_Enabled = b.m_Enabled;
                }
                map[c] = added;
            }
            foreach (Transform child in from.children)
            {
                GameObject childCopy = CopyTree(child.m_GameObject, map);
                childCopy.transform.SetParent(to, false);
            }
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            return copy;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(object);
        }

        /// <summary>
        /// Every instance field not marked [NonSerialized] is copied, so private fields without
        /// [SerializeField] and Dictionary fields reach the copy too, unlike Unity, whose
        /// Instantiate carries over only serialized fields and leaves the rest as the new object's
        /// constructor sets them.
        /// </summary>
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(InstanceFields))
                {
                    if (!field.IsDefined(typeof(NonSerializedAttribute), false) && TryCopy(field.GetValue(from), map, out object value))
                    {
                        field.SetValue(to, value);
                    }
                }
            }
        }

        private static bool TryCopy(object value, Dictionary<object, object> map, out object copy)
        {
            copy = value;
            if (value is null || value is string || value is MemberInfo)
            {
                return true;
            }
            if (value is Object obj)
            {
                if (map.TryGetValue(obj, out object mapped))
                {
                    copy = mapped;
                }
                return true;
            }
            if (value is Delegate)
            {
                return false;
            }
            Type type = value.GetType();
            if (type.IsValueType)
            {
                if (!IsPlainStruct(type))
                {
                    CopyFieldsOf(type, value, value, map);
                }
                return true;
            }
            if (map.TryGetValue(value, out object seen))
            {
                copy = seen;
                return true;
            }
            if (value is Array array)
            {
                // Unity serializes no multidimensional arrays: the copy keeps its own.
                if (array.Rank > 1)
                {
                    return false;
                }
                Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = newArray;
                for (int i = 0; i < array.Length; i++)
                {
                    if (TryCopy(array.GetValue(i), map, out object element))
                    {
                        newArray.SetValue(element, i);
                    }
                }
                copy = newArray;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList newList = (IList)Activator.CreateInstance(type);
                map[value] = newList;
                foreach (object item in (IList)value)
                {
                    if (TryCopy(item, map, out object element))
                    {
                        newList.Add(element);
                    }
                    else if (!(item is Delegate))
                    {
                        newList.Add(item);
                    }
                }
                copy = newList;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary newDictionary = (IDictionary)Activator.CreateInstance(type);
                map[value] = newDictionary;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (TryCopy(entry.Key, map, out object key) && TryCopy(entry.Value, map, out object item))
                    {
                        newDictionary[key] = item;
                    }
                }
                copy = newDictionary;
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false))
            {
                return false;
            }
            object instance = RuntimeHelpers.GetUninitializedObject(type);
            map[value] = instance;
            CopyFieldsOf(type, value, instance, map);
            copy = instance;
            return true;
        }

        private static void CopyFieldsOf(Type type, object from, object to, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(InstanceFields))
                {
                    object value = field.GetValue(from);
                    field.SetValue(to, TryCopy(value, map, out object copy) ? copy : value is Delegate ? null : value);
                }
            }
        }

        private static bool IsPlainStruct(Type type)
        {
            if (plainStructs.TryGetValue(type, out bool plain))
            {
                return plain;
            }
            plain = true;
            plainStructs[type] = true;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type f = field.FieldType;
                if (!(f.IsPrimitive || f.IsEnum || f.IsValueType && IsPlainStruct(f)))
                {
                    plain = false;
                    break;
                }
            }
            plainStructs[type] = plain;
            return plain;
        }

        // Unity's serializer never leaves a serialized string, list, array or [Serializable] object null: fill them as a new component or asset would have them.
        internal static object FillSerialized(object obj, int depth)
        {
            for (Type type = obj.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(InstanceFields))
                {
                    if (field.IsNotSerialized || field.IsInitOnly || (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) || field.GetValue(obj) != null)
                    {
                        continue;
                    }
                    Type ft = field.FieldType;
                    if (ft == typeof(string))
                    {
                        field.SetValue(obj, "");
                    }
                    else if (ft.IsArray && ft.GetArrayRank() == 1)
                    {
                        field.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        field.SetValue(obj, Activator.CreateInstance(ft));
                    }
                    else if (depth < 7 && ft != typeof(object) && ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        field.SetValue(obj, FillSerialized(Activator.CreateInstance(ft), depth + 1));
                    }
                }
            }
            return obj;
        }
    }
}
