/*
 * Enables or disables the NGSS_ContactShadows component on this object according to the chosen
 * ShadowContactQualityProfile.
 */
using DraleNo.Engine.Utils;
using UnityEngine;

namespace MelleLio.Engine.Settings.Graphics
{
    [RequireComponent(typeof(NGSS_ContactShadows))]
    public class ShadowContactHandler : SettingsHandler
    {
        /// <summary>
        /// Cached on the first notify; RequireComponent keeps one on the object.
        /// </summary>
        private NGSS_ContactShadows ContactShadowsInstance { get; set; }

        public override void OnNotify(float settingValue)
        {
            base.OnNotify(settingValue);

            int index = (int)settingValue;

            var profile = Manager.SettingsList.settings.Find((x) => x.settingId == SettingId).valuesMultiOption[index].profile as ShadowContactQualityProfile;

            if (ContactShadowsInstance == null)
            {
                ContactShadowsInstance = GetComponent<NGSS_ContactShadows>();
            }

            // Only the enabled flag changes, so the component's other settings stay as they were.
            ContactShadowsInstance.enabled = profile.Enabled;
        }
    }
}
