// Stand-in only (not a Unity API): the engine's part - frame loop, message dispatch, object registry, destroy queue, scene registry and reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal enum Message
        {
            Awake,
            OnEnable,
            Start,
            Update,
            LateUpdate,
            FixedUpdate,
            OnDisable,
            OnDestroy,
            OnTriggerEnter,
            OnTriggerExit,
            OnAnimatorIK
        }

        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> rigidbodies = new List<Rigidbody>();
        private static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Stack<List<Component>> suspended = new Stack<List<Component>>();
        private static readonly string[] messageNames = Enum.GetNames(typeof(Message));
        private static readonly Dictionary<Type, MethodInfo[]> messageCache = new Dictionary<Type, MethodInfo[]>();

        public static event Action BeforeUpdate;
        public static event Action AfterUpdate;
        public static event Action Resetting;

        public static bool QuitRequested { get; internal set; }

        public static void Step(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            Raise(BeforeUpdate);
            RunPendingStarts();
            while (Time.NextFixedStep())
            {
                RunPendingStarts();
                Time.inFixedStep = true;
                try
                {
                    CallAll(Message.FixedUpdate);
                    Physics.Simulate();
                    Coroutine.RunPhase(Coroutine.Wait.FixedUpdate);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }
            RunPendingStarts();
            CallAll(Message.Update);
            Coroutine.RunFramePhase();
            Animator.SendDueEvents();
            Animator.RunIKPass();
            CallAll(Message.LateUpdate);
            Raise(AfterUpdate);
            // No rendering happens between LateUpdate and the end-of-frame coroutines, unlike
            // Unity, which renders the frame before resuming WaitForEndOfFrame.
            Coroutine.RunPhase(Coroutine.Wait.EndOfFrame);
            ProcessDestroyQueue();
            SceneManager.ProcessPending();
            ProcessDestroyQueue();
            gameObjects.RemoveAll(g => g.isDestroyed);
            behaviours.RemoveAll(b => b.isDestroyed);
            colliders.RemoveAll(c => c.isDestroyed);
            rigidbodies.RemoveAll(r => r.isDestroyed);
            Coroutine.all.RemoveAll(c => c.finished);
        }

        public static void Run(float seconds, float frameDt = 1f / 30f)
        {
            double elapsed = 0;
            while (elapsed < seconds - 1e-6 && !QuitRequested)
            {
                float dt = (float)Math.Min(frameDt, seconds - elapsed);
                Step(dt);
                elapsed += dt;
            }
        }

        public static void RegisterScene(string name, Action build)
        {
            SceneManager.builders[name] = build;
        }

        public static void Build(Action build)
        {
            SceneManager.RunBuilder(SceneManager.active, build);
        }

        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            SceneData previous = SceneManager.building;
            SceneManager.building = SceneManager.assets;
            try
            {
                GameObject root = new GameObject(name);
                build?.Invoke(root);
                return root;
            }
            finally
            {
                SceneManager.building = previous;
            }
        }

        public static void Reset(string bootSceneName = "Boot")
        {
            // The run before ends as Unity ends one: every object is disabled and destroyed (OnDisable, OnDestroy).
            for (int i = gameObjects.Count - 1; i >= 0; i--)
            {
                if (!gameObjects[i].isDestroyed && gameObjects[i].transform.m_Parent is null)
                {
                    DestroyNow(gameObjects[i]);
                }
            }
            foreach (GameObject go in gameObjects)
            {
                go.isDestroyed = true;
                foreach (Component c in go.components)
                {
                    c.isDestroyed = true;
                    c.live = false;
                }
            }
            foreach (Coroutine c in Coroutine.all)
            {
                c.finished = true;
            }
            gameObjects.Clear();
            behaviours.Clear();
            colliders.Clear();
            rigidbodies.Clear();
            pendingStarts.Clear();
            destroyQueue.Clear();
            suspended.Clear();
            Coroutine.all.Clear();
            Physics.ResetState();
            SceneManager.ResetState(bootSceneName);
            Time.ResetState();
            PlayerPrefs.ResetState();
            LayerMask.ResetLayers();
            Exceptions.Clear();
            QuitRequested = false;
            Resetting?.Invoke();
        }

        public static void ReportException(Exception e)
        {
            Debug.LogException(e);
            Exceptions.Add(e);
        }

        private static void Raise(Action handlers)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action handler in handlers.GetInvocationList())
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }
        }

        private static MethodInfo[] MessagesOf(Type type)
        {
            if (messageCache.TryGetValue(type, out MethodInfo[] found))
            {
                return found;
            }
            MethodInfo[] methods = new MethodInfo[messageNames.Length];
            for (int i = 0; i < methods.Length; i++)
            {
                Type takes = i == (int)Message.OnAnimatorIK ? typeof(int) : i >= (int)Message.OnTriggerEnter ? typeof(Collider) : null;
                for (Type t = type; methods[i] == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != messageNames[i] || m.IsGenericMethodDefinition)
                        {
                            continue;
                        }
                        ParameterInfo[] parameters = m.GetParameters();
                        if (takes != null ? parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(takes) : parameters.Length == 0)
                        {
                            methods[i] = m;
                            break;
                        }
                    }
                }
            }
            messageCache[type] = methods;
            return methods;
        }

        internal static bool Receives(Object target, Message message)
        {
            return MessagesOf(target.GetType())[(int)message] != null;
        }

        internal static void Send(Object target, Message message, object argument = null)
        {
            MethodInfo method = MessagesOf(target.GetType())[(int)message];
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, argument is null ? null : new object[] { argument }, null);
                if (message == Message.Start && result is IEnumerator routine && target is MonoBehaviour behaviour)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                ReportException(e);
            }
        }

        private static void CallAll(Message message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.live && mb.started && !mb.isDestroyed)
                {
                    Send(mb, message);
                }
            }
        }

        private static void RunPendingStarts()
        {
            while (pendingStarts.Count > 0)
            {
                MonoBehaviour[] batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.startQueued = false;
                    if (!mb.isDestroyed && !mb.started && mb.live)
                    {
                        mb.started = true;
                        Send(mb, Message.Start);
                    }
                }
            }
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
            }
            else if (c is Collider collider)
            {
                colliders.Add(collider);
            }
            else if (c is Rigidbody body)
            {
                rigidbodies.Add(body);
            }
            if (suspended.Count > 0)
            {
                c.suspendedActivation = true;
                suspended.Peek().Add(c);
            }
            else
            {
                Refresh(c);
            }
        }

        internal static void BeginSuspend()
        {
            suspended.Push(new List<Component>());
        }

        internal static void EndSuspend()
        {
            List<Component> list = suspended.Pop();
            foreach (Component c in list)
            {
                c.suspendedActivation = false;
            }
            foreach (Component c in list)
            {
                Refresh(c);
            }
        }

        internal static void Refresh(Component c)
        {
            if (c.isDestroyed || c.suspendedActivation)
            {
                return;
            }
            GameObject go = c.m_GameObject;
            MonoBehaviour mb = c as MonoBehaviour;
            if (!go.activeInHierarchy)
            {
                if (c.live)
                {
                    c.live = false;
                    if (!(mb is null))
                    {
                        Send(mb, Message.OnDisable);
                    }
                }
                if (!(mb is null) && mb.coroutines.Count > 0)
                {
                    mb.StopAllCoroutines();
                }
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                if (!(mb is null))
                {
                    Send(mb, Message.Awake);
                    if (c.isDestroyed || !go.activeInHierarchy)
                    {
                        return;
                    }
                }
            }
            bool wanted = !(c is Behaviour behaviour) || behaviour.m_Enabled;
            if (wanted && !c.live)
            {
                c.live = true;
                if (!(mb is null))
                {
                    Send(mb, Message.OnEnable);
                    if (mb.live && !mb.started && !mb.startQueued)
                    {
                        mb.startQueued = true;
                        pendingStarts.Add(mb);
                    }
                }
            }
            else if (!wanted && c.live)
            {
                c.live = false;
                if (!(mb is null))
                {
                    Send(mb, Message.OnDisable);
                }
            }
        }

        internal static void RefreshTree(GameObject root)
        {
            List<Component> list = new List<Component>(root.components);
            CollectActive(root, list);
            foreach (Component c in list)
            {
                Refresh(c);
            }
        }

        private static void CollectActive(GameObject go, List<Component> list)
        {
            foreach (Transform child in go.transform.children)
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    list.AddRange(child.m_GameObject.components);
                    CollectActive(child.m_GameObject, list);
                }
            }
        }

        internal static void InitScriptableObject(ScriptableObject so)
        {
            Send(so, Message.Awake);
            Send(so, Message.OnEnable);
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (immediate)
            {
                DestroyNow(obj);
            }
            else if (!obj.destroyQueued)
            {
                obj.destroyQueued = true;
                destroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<Component> list = new List<Component>();
                List<GameObject> tree = go.Subtree(true);
                foreach (GameObject g in tree)
                {
                    list.AddRange(g.components);
                }
                FinishComponents(list);
                foreach (GameObject g in tree)
                {
                    g.isDestroyed = true;
                }
                if (!(go.transform.m_Parent is null))
                {
                    go.transform.m_Parent.children.RemoveAll(t => ReferenceEquals(t, go.transform));
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (obj is Component c)
            {
                FinishComponents(new List<Component> { c });
                c.m_GameObject.components.RemoveAll(x => ReferenceEquals(x, c));
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    Send(obj, Message.OnDisable);
                    Send(obj, Message.OnDestroy);
                }
                obj.isDestroyed = true;
            }
        }

        private static void FinishComponents(List<Component> list)
        {
            foreach (Component c in list)
            {
                if (c.live && !c.isDestroyed)
                {
                    c.live = false;
                    if (c is MonoBehaviour mb)
                    {
                        Send(mb, Message.OnDisable);
                    }
                }
            }
            foreach (Component c in list)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken && !mb.isDestroyed)
                    {
                        Send(mb, Message.OnDestroy);
                    }
                }
            }
            foreach (Component c in list)
            {
                c.isDestroyed = true;
            }
        }

        private static void ProcessDestroyQueue()
        {
            for (int round = 0; destroyQueue.Count > 0 && round < 100; round++)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go is null)
            {
                return;
            }
            if (!(go.transform.m_Parent is null))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            SetScene(go, SceneManager.dontDestroy);
        }

        internal static void SetScene(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            foreach (Transform child in go.transform.children)
            {
                SetScene(child.m_GameObject, scene);
            }
        }

        internal static GameObject[] Roots(SceneData scene)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in gameObjects)
            {
                if (!go.isDestroyed && go.sceneData == scene && go.transform.m_Parent is null)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }

        internal static List<GameObject> LoadedObjects(bool includeInactive)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in gameObjects)
            {
                if (!go.isDestroyed && go.transform.m_Parent is null && go.sceneData.isLoaded)
                {
                    result.AddRange(go.Subtree(includeInactive));
                }
            }
            return result;
        }

        internal static Object[] FindObjects(Type type, bool includeInactive, bool firstOnly)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in LoadedObjects(includeInactive))
            {
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                    }
                }
                if (firstOnly && result.Count > 0)
                {
                    break;
                }
            }
            return result.ToArray();
        }
    }
}
