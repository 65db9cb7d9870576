/*
 * Maps a 0–1 smoothing slider onto the mouse look held by the SurvivorCore.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using MelleLio.Game.Survivor.UI;
using MelleLio.Game.Survivor;

namespace MelleLio.Engine.Settings.Game
{
    public class ControlsSmoothingHandler : SettingsHandler
    {

        public override void OnNotify(float settingValue)
        {

            base.OnNotify(settingValue);

            settingValue = Mathf.Clamp01(settingValue);

            MelleLio.Game.Survivor.Utils.CameraMouseLook mouseLook = GetComponent<SurvivorCore>().CameraMouseLook;
            // Any value below 0.01 turns smoothing off entirely.
            mouseLook.smooth = settingValue >= 0.01f;
            // A higher setting gives a lower smoothTime: 0 gives 35, 0.5 gives 19 and 1 gives 3.
            mouseLook.smoothTime = Mathf.Lerp(35, 3, settingValue);
        }
    }
}
