/*
 * Sets Unity's global vSyncCount from the chosen option's VsyncProfile: 0 turns vsync off, 1 syncs
 * every vertical blank and 2 every second one.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Graphics
{
    public class FramelimitHandler : SettingsHandler
    {
        public override void OnNotify(float settingValue)
        {
            base.OnNotify(settingValue);

            int index = (int)settingValue;

            var profile = Manager.SettingsList.settings.Find((x) => x.settingId == SettingId).valuesMultiOption[index].profile as VsyncProfile;
            
            QualitySettings.vSyncCount = profile.Vsync;
        }
    }
}
