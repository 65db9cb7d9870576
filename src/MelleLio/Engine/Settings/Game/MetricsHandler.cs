/*
 * Switches unit display: the chosen option's MetricsProfile decides whether the UnitsUtils
 * singleton uses imperial units.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using MelleLio.Game.Survivor.UI;

namespace MelleLio.Engine.Settings.Game
{
    public class MetricsHandler : SettingsHandler
    {
        public override void OnNotify(float settingValue)
        {

            base.OnNotify(settingValue);

            // The float setting is truncated to get the option index.
            int index = (int)settingValue;

            var profile = Manager.SettingsList.settings.Find((x) => x.settingId == SettingId).valuesMultiOption[index].profile as MetricsProfile;
            UnitsUtils.Instance.Imperial = profile.UseImperial;
        }
    }
}
