/*
 * Copies the invert flag of the chosen ControlsInvertYProfile onto the SurvivorCore on the same
 * object, which sets camera Y inversion.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using MelleLio.Game.Survivor.UI;
using MelleLio.Game.Survivor;

namespace MelleLio.Engine.Settings.Game
{
    public class ControlsInvertYHandler : SettingsHandler
    {

        public override void OnNotify(float settingValue)
        {

            base.OnNotify(settingValue);

            int index = (int)settingValue;

            // The setting entry is found by this handler's SettingId, and the index must fall
            // within its valuesMultiOption.
            var profile = Manager.SettingsList.settings.Find((x) => x.settingId == SettingId).valuesMultiOption[index].profile as ControlsInvertYProfile;

            GetComponent<SurvivorCore>().InvertCameraY = profile.Invert;
        }
    }
}
