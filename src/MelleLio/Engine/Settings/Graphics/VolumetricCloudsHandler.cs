/*
 * Applies the quality values of the chosen VolumetricCloudsProfile to the EnviroSky on this object
 * as a volume clouds preset.
 */
using UnityEngine;
using static DraleNo.Engine.Utils.GameObjectUtils;

namespace MelleLio.Engine.Settings.Graphics
{
    [RequireComponent(typeof(EnviroSky))]
    public class VolumetricCloudsHandler : SettingsHandler
    {
        /// <summary>
        /// Cached lazily on the first notify; RequireComponent keeps one on the object.
        /// </summary>
        private EnviroSky EnviroInstance { get; set; }

        public override void OnNotify(float settingValue)
        {
            base.OnNotify(settingValue);

            int index = (int)settingValue;

            var profile = Manager.SettingsList.settings.Find((x) => x.settingId == SettingId).valuesMultiOption[index].profile as VolumetricCloudsProfile;

            if (EnviroInstance == null)
            {
                EnviroInstance = GetComponent<EnviroSky>();
            }

            // A profile whose Values is null leaves the current cloud settings unchanged instead
            // of applying a preset.
            if (profile.Values != null)
            {
                EnviroInstance.ApplyVolumeCloudsQualityPreset(profile.Values);
            }
        }

    }
}
