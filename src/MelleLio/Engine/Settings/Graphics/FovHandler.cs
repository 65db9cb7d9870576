/*
 * Passes the setting to the FOVController on this object as the world field of view, then resets
 * to it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MelleLio.Engine.Settings.Graphics
{
    [RequireComponent(typeof(FOVController))]
    public class FovHandler : SettingsHandler
    {
        /// <summary>
        /// Fetched lazily on the first notify and reused after that.
        /// </summary>
        private FOVController FovInstance { get; set; }

        public override void OnNotify(float settingValue)
        {
            base.OnNotify(settingValue);

            if (FovInstance == null)
            {
                FovInstance = GetComponent<FOVController>();
            }

            // The setting is scaled by 100, so 0.9 gives 90.
            FovInstance.SetWorldFov(settingValue * 100f);
            FovInstance.ResetWorldFov(false);
        }
    }
}       
