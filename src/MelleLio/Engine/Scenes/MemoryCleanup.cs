using MelleLio.Engine.Saves;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Scenes
{
    // Clears what a session leaves behind when the player moves to another one
    [HideMonoScript]
    public class MemoryCleanup : MonoBehaviour
    {
        private static MemoryCleanup instance;
        public static MemoryCleanup Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<MemoryCleanup>();
                }
                return instance;
            }
        }

        // Objects spawned at runtime during the session being left
        public void CleanSession()
        {
            if (VolatileManager.Instance)
            {
                VolatileManager.Instance.transform.DestroyAllChildren();
            }
        }

        // Memory held by the unloaded session's objects
        public void CleanSessionData()
        {
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }
    }
}
