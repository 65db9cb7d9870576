/*
 * Shows the Image on this object only when the option index is 1; index 0 hides the image and
 * leaves the GameObject active.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using MelleLio.Game.Survivor.UI;
using MelleLio.Game.Survivor;

namespace MelleLio.Engine.Settings.Graphics
{
    public class ToggleCrosshairHandler : SettingsHandler
    {
      
        public override void OnNotify(float settingValue)
        {

            base.OnNotify(settingValue);

            int index = (int)settingValue;

            GetComponent<Image>().enabled = index == 1;

        }
    }
}
