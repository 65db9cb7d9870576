/*
 * Sets the logMapping flag on the SurvivorMapping of this object: option index 1 turns it on, and
 * any other index turns it off.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using MelleLio.Game.Survivor.UI;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Mapping;

namespace MelleLio.Engine.Settings.Graphics
{
    public class ToggleMappingNotificationsHandler : SettingsHandler
    {

        public override void OnNotify(float settingValue)
        {

            base.OnNotify(settingValue);

            int index = (int)settingValue;

            GetComponent<SurvivorMapping>().logMapping = index == 1;
        }
    }
}
