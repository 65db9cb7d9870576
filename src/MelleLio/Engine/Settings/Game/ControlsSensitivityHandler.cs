/*
 * Sets camera sensitivity on the SurvivorCore from the raw slider value clamped to 0.2–3, so 5
 * becomes 3 and 0 becomes 0.2.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using MelleLio.Game.Survivor.UI;
using MelleLio.Game.Survivor;

namespace MelleLio.Engine.Settings.Game
{
    public class ControlsSensitivityHandler : SettingsHandler
    {

        public override void OnNotify(float settingValue)
        {

            base.OnNotify(settingValue);

            GetComponent<SurvivorCore>().CameraSensitivity = Mathf.Clamp(settingValue, 0.2f, 3f);
        }
    }
}
