/*
 * A create-menu asset that lists per-item decay overrides and looks one up for a runtime item.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Game.Survivor.Equipment
{
    [CreateAssetMenu(fileName = "EquipmentItemDecayOverrideBundle.asset", menuName = "Inventory/Item Decay Override Bundle", order = -199)]
    public class EquipmentItemDecayOverrideBundle : ScriptableObject
    {
        [SerializeField]
        private List<EquipmentItemDecayOverride> decayOverrides = new List<EquipmentItemDecayOverride>();

        public List<EquipmentItemDecayOverride> DecayOverrides => decayOverrides;

        public EquipmentItemDecayOverride GetFor(EquipmentItemRuntime itemInstance)
        {
            if (itemInstance == null)
            {
                return null;
            }
            // Compares each override's equipmentItem with the item's Reference and returns the
            // first match, or null when none matches. A later duplicate for the same item is never
            // reached.
            return decayOverrides.Find(x => x.equipmentItem == itemInstance.Reference);
        }
    }
}
