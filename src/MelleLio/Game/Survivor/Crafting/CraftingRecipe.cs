/*
 * Defines one crafting recipe as an editor asset: the input item stacks, the resulting stack, a
 * preview sprite, and optional skill, blueprint and quest requirements. Inspector validators mark
 * the recipe as an error when its inputs or result are empty. Within this class, requiresBlueprint
 * and requiresQuest only decide whether their linked fields are shown; all of these values are
 * exposed unchanged through read-only properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace MelleLio.Game.Survivor.Crafting
{
    [Serializable]
    [CreateAssetMenu(fileName = "CraftingRecipe.asset", menuName = "Inventory/CraftingRecipe", order = -101)]
    public class CraftingRecipe : ScriptableObject
    {
        [Title("Craft Recipe")]
        [SerializeField]
        [ValidateInput(nameof(ValidateRequirements), infoMessageType: InfoMessageType.Error)]
        private List<EquipmentItemStack> requiredItems = new List<EquipmentItemStack>();

        [SerializeField]
        [FoldoutGroup("Result Item")]
        [HideLabel]
        [ValidateInput(nameof(ValidateResult), infoMessageType: InfoMessageType.Error)]
        private EquipmentItemStack resultItem;

        [SerializeField]
        private Sprite recipePreview;

        /// <summary>
        /// requiresSkillLevel is a public field with no property of its own, so other code can read
        /// and change it directly.
        /// </summary>
        [Header("Requirements")]
        [SerializeField]
        public int requiresSkillLevel;

        [SerializeField]
        private bool requiresBlueprint;

        [SerializeField]
        [ShowIf(nameof(requiresBlueprint), true)]
        [Indent(2)]
        private EquipmentItem requiredBlueprint;

        [SerializeField]
        private bool requiresQuest;

        [SerializeField]
        [ShowIf(nameof(requiresQuest), true)]
        [Indent(2)]
        private Quest questId;

        [SerializeField]
        [ShowIf(nameof(requiresQuest), true)]
        [Indent(2)]
        private QuestObjective questObjective;

        public List<EquipmentItemStack> RequiredItems => requiredItems;
        public bool RequiresBlueprint => requiresBlueprint;
        public EquipmentItem RequiredBlueprint => requiredBlueprint;
        public EquipmentItemStack ResultItem => resultItem;
        public Sprite UiDisplayPreview => recipePreview;
        public bool RequiresQuest => requiresQuest;
        public Quest QuestId => questId;
        public QuestObjective QuestObjective => questObjective;

        /// <summary>
        /// Passes only when the list has at least one stack and every stack has a count above zero
        /// and a set item; an empty list fails.
        /// </summary>
        private bool ValidateRequirements(List<EquipmentItemStack> value)
        {
            if (value.Count > 0)
            {
                return !value.Any(x => x.Count <= 0 || x.ItemReference == null);
            }

            return false;
        }

        /// <summary>
        /// A result stack passes only with a set item and a count of at least one.
        /// </summary>
        private bool ValidateResult(EquipmentItemStack value)
        {
            return value.Count > 0 && value.ItemReference != null;
        }
    }
}
