/*
 * Sets ControlIsToggle on the ItemWatch of this object: option index 1 sets it, and any other
 * index clears it.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using MelleLio.Game.Survivor.UI;
using MelleLio.Game.Survivor;
using MelleLio.Game.Mechanics.Equipables;

namespace MelleLio.Engine.Settings.Graphics
{
    public class WatchToggleHoldHandler : SettingsHandler
    {

        public override void OnNotify(float settingValue)
        {

            base.OnNotify(settingValue);

            int index = (int)settingValue;

            GetComponent<ItemWatch>().ControlIsToggle = index == 1;
        }
    }
}
