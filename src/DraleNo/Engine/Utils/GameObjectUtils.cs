/*
 * Walks the root objects of each loaded scene and gathers the components of type T on them and
 * their children, scene by scene in scene order. The result is a new list for each call.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace DraleNo.Engine.Utils
{
    public static class GameObjectUtils
    {
        // Every component of type T (class or interface) in the loaded scenes
        public static List<T> FindObjectsOfType<T>(bool includeInactive)
        {
            var result = new List<T>();

            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                // Scenes that are not loaded are skipped.
                if (!scene.isLoaded)
                {
                    continue;
                }

                foreach (var root in scene.GetRootGameObjects())
                {
                    // An inactive root is skipped whole; under an active root,
                    // GetComponentsInChildren still drops inactive children unless includeInactive
                    // is set.
                    if (!includeInactive && !root.activeSelf)
                    {
                        continue;
                    }
                    result.AddRange(root.GetComponentsInChildren<T>(includeInactive));
                }
            }

            return result;
        }
    }
}
