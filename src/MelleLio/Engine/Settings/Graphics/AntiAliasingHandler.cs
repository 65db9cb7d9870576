/*
 * Sets the antialiasing mode of the PostProcessLayer on this object from the chosen
 * AntiAliasingProfile.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace MelleLio.Engine.Settings.Graphics
{
    [RequireComponent(typeof(PostProcessLayer))]
    public class AntiAliasingHandler : SettingsHandler
    {
        /// <summary>
        /// Cached PostProcessLayer, filled lazily in OnNotify and reused on later notifications;
        /// RequireComponent keeps one on this object.
        /// </summary>
        private PostProcessLayer PostLayer { get; set; }

        public override void OnNotify(float settingValue)
        {
            base.OnNotify(settingValue);

            int index = (int)settingValue;

            var profile = Manager.SettingsList.settings.Find((x) => x.settingId == SettingId).valuesMultiOption[index].profile as AntiAliasingProfile;

            if (PostLayer == null)
            {
                PostLayer = GetComponent<PostProcessLayer>();
            }

            PostLayer.antialiasingMode = profile.AntialiasingType;
        }
    }
}
