/*
 * Applies a preset: the chosen profile maps other setting ids to values, which are pushed into the
 * matching UISettingOption children of this object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Engine.Settings.Graphics
{
    public class GraphicsQualityHandler : SettingsHandler
    {

        public override void OnNotify(float settingValue)
        {
            base.OnNotify(settingValue);

            int index = (int)settingValue;

            var profile = Manager.SettingsList.settings.Find((x) => x.settingId == SettingId).valuesMultiOption[index].profile as _GraphicsQualityProfile;

            List<UISettingOption> overrides = new List<UISettingOption>(GetComponentsInChildren<UISettingOption>());

            foreach (var pair in profile.TargetSettingsValues)
            {
                // A pair whose setting id has no matching child option is skipped.
                var UiSET = overrides.Find((x) => x.TargetSetting != null && x.TargetSetting.settingId == pair.Key);

                if (UiSET)
                {
                    // The value is truncated to int, and the false argument is passed straight to
                    // OnSetOverrideValue.
                    UiSET.OnSetOverrideValue((int)pair.Value, false);
                }
            }
        }
    }
}
