// Stand-in for Unity's SceneManagement: scenes are made by the builders registered with EngineHost.RegisterScene and load or unload at the end of a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        public readonly string name;
        public readonly int handle;
        public bool isLoaded;
        public bool isAsset;

        public SceneData(string name, int handle)
        {
            this.name = name;
            this.handle = handle;
        }
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data?.name; }
        }

        public int handle
        {
            get { return data == null ? 0 : data.handle; }
        }

        public bool isLoaded
        {
            get { return IsValid() && data.isLoaded; }
        }

        public bool IsValid()
        {
            return data != null && !data.isAsset;
        }

        public GameObject[] GetRootGameObjects()
        {
            return IsValid() ? EngineHost.Roots(data) : new GameObject[0];
        }
    }

    public static class SceneManager
    {
        private sealed class Pending
        {
            public string name;
            public LoadSceneMode mode;
            public SceneData unload;
            public AsyncOperation operation;
            public int frame;
            public bool async;
        }

        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active;
        internal static SceneData dontDestroy;
        internal static SceneData assets;
        internal static SceneData building;
        private static readonly List<Pending> pending = new List<Pending>();
        private static int nextHandle;

        static SceneManager()
        {
            ResetState("Boot");
        }

        public static int sceneCount
        {
            get { return loaded.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(loaded[index]);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(active);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !loaded.Contains(scene.data))
            {
                return false;
            }
            active = scene.data;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            // Matches only the exact scene name. Unity's GetSceneByName also accepts a scene's
            // path.
            foreach (SceneData scene in loaded)
            {
                if (scene.name == name)
                {
                    return new Scene(scene);
                }
            }
            return default(Scene);
        }

        public static void LoadScene(string sceneName)
        {
            Enqueue(sceneName, LoadSceneMode.Single, false);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Enqueue(sceneName, mode, false);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Enqueue(sceneName, LoadSceneMode.Single, true);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Enqueue(sceneName, mode, true);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.data == null || !loaded.Contains(scene.data))
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            int remaining = loaded.Count;
            foreach (Pending p in pending)
            {
                if (p.unload == scene.data)
                {
                    return p.operation;
                }
                if (p.unload != null)
                {
                    remaining--;
                }
            }
            if (remaining <= 1)
            {
                Debug.LogError("Unloading the last loaded scene " + scene.name + " is not supported.");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            pending.Add(new Pending { unload = scene.data, operation = operation, frame = Time.frameCount, async = true });
            return operation;
        }

        private static AsyncOperation Enqueue(string sceneName, LoadSceneMode mode, bool async)
        {
            if (sceneName == null || !builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            pending.Add(new Pending { name = sceneName, mode = mode, operation = operation, frame = Time.frameCount, async = async });
            return operation;
        }

        internal static SceneData SceneForNewObject()
        {
            return building ?? active ?? dontDestroy;
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                Pending p = pending[0];
                if (p.async && p.frame >= Time.frameCount)
                {
                    break;
                }
                if (!p.operation.allowSceneActivation)
                {
                    p.operation.MarkReady();
                    break;
                }
                pending.RemoveAt(0);
                if (p.unload != null)
                {
                    Unload(p.unload);
                }
                else
                {
                    Load(p.name, p.mode);
                }
                p.operation.Complete();
            }
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            SceneData scene = new SceneData(sceneName, ++nextHandle) { isLoaded = true };
            SceneData[] others = loaded.ToArray();
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single)
            {
                active = scene;
                foreach (SceneData other in others)
                {
                    Unload(other);
                }
            }
            RunBuilder(scene, builders[sceneName]);
        }

        private static void Unload(SceneData scene)
        {
            if (!loaded.Contains(scene))
            {
                return;
            }
            foreach (GameObject root in EngineHost.Roots(scene))
            {
                EngineHost.DestroyNow(root);
            }
            loaded.Remove(scene);
            scene.isLoaded = false;
            if (active == scene)
            {
                active = loaded.Count > 0 ? loaded[0] : null;
            }
        }

        internal static void RunBuilder(SceneData scene, Action build)
        {
            SceneData previous = building;
            building = scene;
            EngineHost.BeginSuspend();
            try
            {
                build?.Invoke();
            }
            catch (Exception e)
            {
                EngineHost.ReportException(e);
            }
            finally
            {
                EngineHost.EndSuspend();
                building = previous;
            }
        }

        internal static void ResetState(string bootSceneName)
        {
            builders.Clear();
            loaded.Clear();
            pending.Clear();
            nextHandle = 0;
            building = null;
            active = new SceneData(bootSceneName, ++nextHandle) { isLoaded = true };
            loaded.Add(active);
            dontDestroy = new SceneData("DontDestroyOnLoad", ++nextHandle) { isLoaded = true };
            assets = new SceneData("", 0) { isAsset = true };
        }
    }
}
