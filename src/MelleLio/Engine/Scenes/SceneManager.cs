/*
 * Gives a static handle to the SceneManager component and wraps Unity's scene API by scene name.
 * LoadScene starts an additive async load and, when a loading screen is assigned, brackets that
 * load with the screen's start and completion calls. UnloadScene asks Unity to unload a scene only
 * after finding it loaded under that name. Apart from the two Inspector fields, the cached
 * instance is the only state.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

namespace MelleLio.Engine.Scenes
{
    // Loads the game's scenes additively next to the boot scene, and unloads them
    [HideMonoScript]
    public class SceneManager : MonoBehaviour
    {
        private static SceneManager instance;
        /// <summary>
        /// Searches the open scenes on first use, and again whenever the cache is null or
        /// destroyed, because Unity's == treats a destroyed object as null. It gives null when no
        /// SceneManager exists.
        /// </summary>
        public static SceneManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<SceneManager>();
                }
                return instance;
            }
        }

        [SerializeField, Title("Scenes")]
        private string sceneMainMenuHandle;

        [SerializeField]
        private UILoadingScreen loadingScreen;

        public string SceneMainMenuHandle => sceneMainMenuHandle;

        // The loading screen shows while the scene loads and goes when it is loaded
        public void LoadScene(string handle)
        {
            // Unity returns null when the scene cannot be loaded, and the loading screen is then
            // left untouched.
            AsyncOperation operation = UnitySceneManager.LoadSceneAsync(handle, LoadSceneMode.Additive);
            if (operation != null && loadingScreen != null)
            {
                loadingScreen.OnLoadingStarted();
                operation.completed += x => loadingScreen.OnLoadingCompleted();
            }
        }

        public void UnloadScene(string handle)
        {
            if (IsLoaded(handle))
            {
                UnitySceneManager.UnloadSceneAsync(handle);
            }
        }

        /// <summary>
        /// Matches scenes by name, not by path, across every scene in Unity's list. A scene that is
        /// still loading has isLoaded false, so UnloadScene skips it.
        /// </summary>
        private bool IsLoaded(string handle)
        {
            for (int i = 0; i < UnitySceneManager.sceneCount; i++)
            {
                Scene scene = UnitySceneManager.GetSceneAt(i);
                if (scene.isLoaded && scene.name == handle)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
