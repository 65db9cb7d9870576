/*
 * Crafts and salvages items against the survivor's inventory. Craft first calls CanCraft, which
 * checks the blueprint, crafting-skill level and materials. It then consumes the materials and
 * creates the result items with a skill-based durability bonus. Crafted clothing is equipped,
 * stats and wellbeing are recorded, and a skill point is granted. When that point raises the
 * crafting level, NotifyNewBlueprints announces the recipes unlocked at the new level. The module
 * references used by every method are read from SurvivorCore's static properties in OnEnable.
 */
using Doozy.Engine;
using Doozy.Engine.UI;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Skills;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace MelleLio.Game.Survivor.Crafting
{
    public class SurvivorCraft : MonoBehaviour
    {
        [SerializeField, InlineEditor(InlineEditorObjectFieldModes.Boxed)]
        private CraftingBundle craftDatabase = null;
        [SerializeField]
        private Sprite newBlueprintSprite = null;
        public bool logJournalReveal { get; set; } = true;
        [SerializeField]
        private string newBlueprintLocaleId = "New Blueprint Available";
        public CraftingBundle CraftDatabase { get => craftDatabase; }
        /// <summary>
        /// Names of recipes announced by NotifyNewBlueprints, appended on every match.
        /// </summary>
        public List<string> NewCraftsPings = new List<string>();

        [Title("Skills Integration", titleAlignment: TitleAlignments.Left, bold: true, horizontalLine: true)]
        [SerializeField, FormerlySerializedAs("skillMending")]
        private Skill skillCrafting = null;
        [SerializeField]
        private string skillEffectorDurability;
        [Title("Wellbeing Integration", titleAlignment: TitleAlignments.Left, bold: true, horizontalLine: true)]
        [SerializeField]
        private WellbeingAction wellbeingOnCraftSuccess = null;
        [Title("Tracking settings", titleAlignment: TitleAlignments.Left, bold: true, horizontalLine: true)]
        [SerializeField]
        private string sessionTrackingOnCraft;

        [Title("Dbg", titleAlignment: TitleAlignments.Left, bold: true, horizontalLine: true)]
        [SerializeField]
        private bool craftWithoutMaterials = false;
        public string NewBlueprintLocaleId { get => newBlueprintLocaleId;}
        public Skill SkillCrafting { get => skillCrafting; }
        public string SkillEffectorDurability { get => skillEffectorDurability; }
        public WellbeingAction WellbeingOnCraftSuccess { get => wellbeingOnCraftSuccess; }
        public string SessionTrackingOnCraft { get => sessionTrackingOnCraft; }
        public bool CraftWithoutMaterials { get => craftWithoutMaterials; }
        public SurvivorEquipment SurvivorEquipmentInstance { get; set; }
        public SurvivorHealth SurvivorHealthInstance { get; set; }
        public SurvivorSkills SurvivorSkillsInstance { get; set; }
        public Engine.Environment.EnvironmentCore EnviCoreInstance { get; set; }

        private void OnEnable()
        {
            EnviCoreInstance = Engine.Environment.EnvironmentCore.Instance;
            SurvivorEquipmentInstance = SurvivorCore.InstanceEquipmentModule;
            SurvivorHealthInstance = SurvivorCore.InstanceHealthModule;
            SurvivorSkillsInstance = SurvivorCore.InstanceSkillModule;
        }

        public void Craft(CraftingRecipe craftRecipe)
        {
            if (!CanCraft(craftRecipe)) { return; }

            for (int i = 0; i < craftRecipe.RequiredItems.Count; i++)
            {
                EquipmentItemStack eStack = craftRecipe.RequiredItems[i];
                // Materials are removed before the result is created.
                SurvivorEquipmentInstance.RemoveItem(eStack.ItemReference, eStack.Count);
            }

            EquipmentItemRuntime resultStack = SurvivorEquipmentInstance.CreateAndAddItem(craftRecipe.ResultItem.ItemReference, false, false);

            // Crafted clothing is worn at once: whatever already fills its slot is dropped first,
            // then the new item is equipped there.
            if (resultStack.Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Clothing))
            {
                EquipmentSlot slot = SurvivorEquipmentInstance.EquipmentSlots.Find(x => x.Id == resultStack.Reference.EquipmentSlotId);
                if (slot != null)
                {
                    if (slot.ItemInstance != null)
                    {
                        SurvivorEquipmentInstance.DropItem(slot.ItemInstance);
                    }
                    SurvivorEquipmentInstance.Equip(resultStack, slot.Id);
                }
            }

            // The bonus grows with skill level: e.g. an effector value of 0.05 at level 3 gives
            // 0.15, applied as a negative fixed decay to every crafted copy.
            float durabilityCoefficient = SurvivorSkillsInstance.GetValue(SkillCrafting, SkillEffectorDurability) * SurvivorSkillsInstance.GetLevel(SkillCrafting);
            resultStack.AddFixedDecay(-durabilityCoefficient);
            // Starts at 1 because the first copy was created above; a result count of 3 adds two
            // more copies, and these are not equipped.
            for (int i = 1; i < craftRecipe.ResultItem.Count; i++)
            {
                SurvivorEquipmentInstance.CreateAndAddItem(craftRecipe.ResultItem.ItemReference, false, false).AddFixedDecay(-durabilityCoefficient);
            }

            Engine.SessionManager.Instance.StatsAddValue(SessionTrackingOnCraft, 1);
            SurvivorHealthInstance.OnWellbeingEffect(WellbeingOnCraftSuccess);

            // Levels are compared around the single point added, so notifications fire only on the
            // craft that levels up.
            int currentLevel = SurvivorSkillsInstance.GetLevel(skillCrafting);
            SurvivorSkillsInstance.AddPoints(SkillCrafting, 1);
            int updatedLevel = SurvivorSkillsInstance.GetLevel(skillCrafting);

            if (currentLevel != updatedLevel) { NotifyNewBlueprints(updatedLevel); }
        }

        public bool BlueprintsAvailableFor(CraftingRecipe craftRecipe)
        {
            if (craftRecipe.RequiresBlueprint)
            {
                if (!SurvivorEquipmentInstance.ContainsItem(craftRecipe.RequiredBlueprint))
                {
                    return false;
                }
            }

            // E.g. crafting level 2 against a requirement of 3 refuses the recipe.
            if (SurvivorSkillsInstance.GetLevel(SkillCrafting) < craftRecipe.requiresSkillLevel)
            {
                return false;
            }
            return true;
        }

        public bool CanCraft(CraftingRecipe craftRecipe)
        {
            if (CraftWithoutMaterials) { return true; }

            if (!BlueprintsAvailableFor(craftRecipe))
            {
                return false;
            }

            bool canCraft = true;
            // Stops at the first material the inventory lacks in the needed count.
            for (int i = 0; i < craftRecipe.RequiredItems.Count; i++)
            {
                EquipmentItemStack eStack = craftRecipe.RequiredItems[i];
                if (!SurvivorEquipmentInstance.ContainsItem(eStack.ItemReference, eStack.Count))
                {
                    canCraft = false;
                    break;
                }
            }

            return canCraft;
        }

        public void NotifyNewBlueprints(int currentLevel = -1, EquipmentItem blueprintItem = null)
        {
            foreach (CraftingRecipe recipe in CraftDatabase.Crafts)
            {
                bool isMatch = false;

                // A recipe matches when its required skill level equals the level just reached, or
                // when it needs the given blueprint; the default -1 leaves only the blueprint
                // test.
                if (currentLevel > 0 && recipe.requiresSkillLevel == currentLevel) { isMatch = true; }

                if (blueprintItem != null)
                {
                    if (recipe.RequiresBlueprint && recipe.RequiredBlueprint == blueprintItem) { isMatch = true; }
                }

                if (isMatch)
                {
                    string recipeTitle = Engine.Localization.LocalizationManager.GetString(NewBlueprintLocaleId);
                    // Uses the result item's display name rather than a recipe locale id.
                    string recipeDescription = recipe.ResultItem.ItemReference.UiNameString;
                    if (logJournalReveal) { UIHUDNotificationBig.Instance.AddNotification(recipeDescription, recipeTitle, newBlueprintSprite, default(Color)); }
                    NewCraftsPings.Add(recipe.name);
                }
            }
        }

        public void Salvage(EquipmentItemRuntime instance)
        {
            if (!CanSalvage(instance)) { return; }

            // The item is removed before its results are added.
            SurvivorEquipmentInstance.RemoveItem(instance);
            for (int i = 0; i < instance.Reference.SalvagingResults.Count; i++)
            {
                SurvivorEquipmentInstance.CreateAndAddItem(instance.Reference.SalvagingResults[i].ItemReference, instance.Reference.SalvagingResults[i].Count, true);
            }

            // Plays the item's harvest clip; GenericPlay returns at once for a null clip.
            GetComponent<Audio.SurvivorAudio>().GenericPlay(instance.Reference.harvestAudioClip);
        }

        public bool CanSalvage(EquipmentItemRuntime instance)
        {
            // Only the item's SalvagingPossible flag decides.
            if (!instance.Reference.SalvagingPossible) { return false; }
            return true;
        }
    }
}
