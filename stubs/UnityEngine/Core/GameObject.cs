// Stand-in for Unity's GameObject: components, activity down the hierarchy, tag, layer, scene and component lookups.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's GameObject. Components are kept in a list whose first entry is the
    /// Transform. Activity is decided by walking the parent transforms, and component searches run
    /// over the active subtree. PrimitiveType holds only Sphere, Cube and Plane, whereas Unity also
    /// defines Capsule, Cylinder and Quad.
    /// </summary>
    public enum PrimitiveType
    {
        Sphere = 0,
        Cube = 3,
        Plane = 4
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal SceneData sceneData;
        private Transform m_Transform;
        private string m_Tag = "Untagged";
        private int m_Layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            sceneData = SceneManager.SceneForNewObject();
            EngineHost.gameObjects.Add(this);
            Attach(new Transform());
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return IsActive(false); }
        }

        internal bool IsActive(bool evenAsAsset)
        {
            GameObject g = this;
            while (true)
            {
                if (!g.m_ActiveSelf || g.isDestroyed)
                {
                    return false;
                }
                Transform parent = g.m_Transform.m_Parent;
                if (parent is null)
                {
                    return evenAsAsset || !g.sceneData.isAsset;
                }
                g = parent.m_GameObject;
            }
        }

        public int layer
        {
            get { return m_Layer; }
            set
            {
                if (value < 0 || value > 31)
                {
                    Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                    return;
                }
                m_Layer = value;
            }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any non-empty name is stored here, whereas Unity logs an error for a tag that is not
            // defined in the project's tag list.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public Scene scene
        {
            get { return new Scene(sceneData); }
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || isDestroyed)
            {
                return;
            }
            m_ActiveSelf = value;
            EngineHost.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (isDestroyed)
            {
                throw new InvalidOperationException("The GameObject '" + name + "' has been destroyed but you are still trying to access it.");
            }
            if (componentType == typeof(Transform))
            {
                return m_Transform;
            }
            if (componentType == typeof(RectTransform))
            {
                return m_Transform as RectTransform ?? ReplaceTransform();
            }
            if (componentType == null || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent asking for invalid type '" + componentType + "'");
                return null;
            }
            return Attach((Component)Cloner.FillSerialized(Activator.CreateInstance(componentType, true), 0));
        }

        internal Component Attach(Component component)
        {
            component.m_GameObject = this;
            if (component is Transform t)
            {
                m_Transform = t;
                if (components.Count > 0)
                {
                    components[0] = t;
                    return t;
                }
            }
            components.Add(component);
            EngineHost.OnComponentAdded(component);
            return component;
        }

        private RectTransform ReplaceTransform()
        {
            Transform old = m_Transform;
            RectTransform rect = new RectTransform();
            rect.m_LocalRotation = old.m_LocalRotation;
            rect.m_LocalScale = old.m_LocalScale;
            rect.m_Parent = old.m_Parent;
            if (!(old.m_Parent is null))
            {
                List<Transform> siblings = old.m_Parent.children;
                siblings[siblings.FindIndex(t => ReferenceEquals(t, old))] = rect;
            }
            foreach (Transform child in old.children)
            {
                child.m_Parent = rect;
                rect.children.Add(child);
            }
            old.children.Clear();
            Attach(rect);
            rect.localPosition = old.m_LocalPosition;
            rect.awoken = old.awoken;
            rect.live = old.live;
            old.isDestroyed = true;
            return rect;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in Subtree(includeInactive))
            {
                T found = go.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            foreach (GameObject go in Subtree(includeInactive))
            {
                foreach (Component c in go.components)
                {
                    if (c is T found)
                    {
                        result.Add(found);
                    }
                }
            }
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
            {
                if (t.m_GameObject.IsActive(true))
                {
                    T found = t.m_GameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        internal List<GameObject> Subtree(bool includeInactive)
        {
            List<GameObject> result = new List<GameObject>();
            if (includeInactive || IsActive(true))
            {
                Collect(result, includeInactive);
            }
            return result;
        }

        private void Collect(List<GameObject> result, bool includeInactive)
        {
            result.Add(this);
            foreach (Transform child in m_Transform.children)
            {
                if (includeInactive || child.m_GameObject.m_ActiveSelf)
                {
                    child.m_GameObject.Collect(result, includeInactive);
                }
            }
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere)
            {
                go.AddComponent<SphereCollider>();
            }
            else
            {
                // Plane gets a flat box collider here, whereas Unity's Plane primitive carries a
                // MeshCollider.
                BoxCollider box = go.AddComponent<BoxCollider>();
                if (type == PrimitiveType.Plane)
                {
                    box.size = new Vector3(10f, 0f, 10f);
                }
            }
            return go;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in EngineHost.LoadedObjects(false))
            {
                if (go.m_Tag == tag)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in EngineHost.LoadedObjects(false))
            {
                if (go.m_Tag == tag)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }
    }
}
