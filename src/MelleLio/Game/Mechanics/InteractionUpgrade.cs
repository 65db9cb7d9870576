/*
 * Serializable data for one upgrade step: the item stacks it requires, the mesh renderers that
 * show it and the interaction entities it brings, exposed read-only through matching properties.
 */
using System.Collections.Generic;
using UnityEngine;

using MelleLio.Game.Survivor.Equipment;

namespace MelleLio.Game.Mechanics
{
    [System.Serializable]
    public class InteractionUpgrade
    {
        [SerializeField] private List<EquipmentItemStack> requirementItems;
        [SerializeField] private List<MeshRenderer> upgradeVisuals;
        [SerializeField] private List<InteractionEntity> upgradeEntity;

        public List<EquipmentItemStack> RequirementItems { get => requirementItems; }
        public List<MeshRenderer> UpgradeVisuals { get => upgradeVisuals; }
        public List<InteractionEntity> UpgradeEntity { get => upgradeEntity; }
    }
}
