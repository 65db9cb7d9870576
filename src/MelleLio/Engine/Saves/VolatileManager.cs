/*
 * A scene singleton with no behaviour of its own: other code reaches it through Instance and uses
 * its transform.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Saves
{
    // Parent of the objects spawned at runtime during a session
    [HideMonoScript]
    public class VolatileManager : MonoBehaviour
    {
        private static VolatileManager instance;
        /// <summary>
        /// Searched once and cached; a destroyed instance reads as null in Unity, so the next
        /// access searches the scene again.
        /// </summary>
        public static VolatileManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<VolatileManager>();
                }
                return instance;
            }
        }
    }
}
