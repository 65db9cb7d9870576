/*
 * One option drives three journal log flags at once, on the SurvivorEquipment, SurvivorCraft and
 * SurvivorBuilding components of the same object.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using MelleLio.Game.Survivor.UI;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Building;
using MelleLio.Game.Survivor.Crafting;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Mapping;

namespace MelleLio.Engine.Settings.Graphics
{
    public class ToggleJournalNotificationsHandler : SettingsHandler
    {

        public override void OnNotify(float settingValue)
        {

            base.OnNotify(settingValue);

            int index = (int)settingValue;

            // All three components must be on this object, and all three always receive the same
            // value.
            GetComponent<SurvivorEquipment>().logFloraReveal = index == 1;
            GetComponent<SurvivorCraft>().logJournalReveal = index == 1;
            GetComponent<SurvivorBuilding>().logJournalReveal = index == 1;
        }
    }
}
