/*
 * Sets the volume light sample count and the volume lighting toggle on the EnviroSkyMgr singleton
 * from the chosen VolumetricLightsProfile, without using any component on this object.
 */
using UnityEngine;
using static DraleNo.Engine.Utils.GameObjectUtils;

namespace MelleLio.Engine.Settings.Graphics
{
    public class VolumetricLightsHandler : SettingsHandler
    {
        public override void OnNotify(float settingValue)
        {
            base.OnNotify(settingValue);

            int index = (int)settingValue;

            var profile = Manager.SettingsList.settings.Find((x) => x.settingId == SettingId).valuesMultiOption[index].profile as VolumetricLightsProfile;

            // The sample count is written even when the profile turns volume lighting off.
            EnviroSkyMgr.instance.VolumeLightSettings.SampleCount = profile.SampleCount;
            EnviroSkyMgr.instance.useVolumeLighting = profile.VolumetricLights;
        }
    }
}
