/*
 * Swaps the PostProcessVolume on this object to the PostProcessProfile of the chosen option, then
 * restarts each PostProcessLayer that the helper returns.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using static DraleNo.Engine.Utils.GameObjectUtils;

namespace MelleLio.Engine.Settings.Graphics
{
    [RequireComponent(typeof(PostProcessVolume))]
    public class PostProcessHandler : SettingsHandler
    {
        /// <summary>
        /// Cached volume, fetched lazily on the first notify.
        /// </summary>
        private PostProcessVolume PostVolume { get; set; }

        public override void OnNotify(float settingValue)
        {
            base.OnNotify(settingValue);

            int index = (int)settingValue;

            var profile = Manager.SettingsList.settings.Find((x) => x.settingId == SettingId).valuesMultiOption[index].profile as PostProcessProfile;

            if (PostVolume == null)
            {
                PostVolume = GetComponent<PostProcessVolume>();
            }

            PostVolume.profile = profile;

            // Each layer is disabled and then re-enabled in the same call, which runs its
            // OnDisable and OnEnable after the profile swap.
            DraleNo.Engine.Utils.GameObjectUtils.FindObjectsOfType<PostProcessLayer>(false).ForEach((x) => { x.enabled = false; x.enabled = true; });
        }
    }
}
