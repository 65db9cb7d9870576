/*
 * Marks an object as part of a temperature volume. The volume fills ParentVolume when it links
 * children on enable.
 */
using UnityEngine;

namespace MelleLio.Engine.Environment
{
    public class EnvironmentTempVolumeChild : MonoBehaviour
    {
        public EnvironmentTempVolume ParentVolume { get; set; }

        // ---
        // Functions
        // ---

        public void OnSetup(EnvironmentTempVolume parent)
        {
            ParentVolume = parent;
        }
    }
}
