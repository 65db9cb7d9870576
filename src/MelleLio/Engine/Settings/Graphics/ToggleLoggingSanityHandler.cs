/*
 * Sets the logSanity flag on the SurvivorHealth of this object: option index 1 turns it on, and
 * any other index, such as 0 or 2, turns it off.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using MelleLio.Game.Survivor.UI;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Mapping;
using MelleLio.Game.Survivor.Health;

namespace MelleLio.Engine.Settings.Graphics
{
    public class ToggleLoggingSanityHandler : SettingsHandler
    {

        public override void OnNotify(float settingValue)
        {

            base.OnNotify(settingValue);

            int index = (int)settingValue;

            GetComponent<SurvivorHealth>().logSanity = index == 1;
        }
    }
}
