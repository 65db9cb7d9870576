/*
 * Sets the camera walk bob multiplier on the SurvivorCore from the setting value.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using MelleLio.Game.Survivor.UI;
using MelleLio.Game.Survivor;

namespace MelleLio.Engine.Settings.Game
{
    public class HeadbobHandler : SettingsHandler
    {

        public override void OnNotify(float settingValue)
        {

            base.OnNotify(settingValue);

            // The value is clamped to 0–1, so 1.5 gives full bob and a negative value gives none.
            settingValue = Mathf.Clamp01(settingValue);

            GetComponent<SurvivorCore>().CameraWalkBob.BobMultiplier = settingValue;
        }
    }
}
