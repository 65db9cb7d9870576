/*
 * Runs a crafting bench where the survivor turns recipe ingredients from their equipment into a
 * result item. A caller first hands in the tool to be worn with InputTool, then calls Craft. Craft
 * checks the recipe through CanCraft, then swaps ingredients for the result. It updates session
 * stats and the crafting skill, and wears the tool with either default active decay or a fixed
 * amount from the decay override bundle. The tool reference is cleared on Initialize and
 * Deinitialize, so it lives for one interaction only.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using MelleLio.Engine;
using MelleLio.Engine.Environment;
using MelleLio.Game.Survivor;
using Object = UnityEngine.Object;
using MelleLio.Game.Survivor.Crafting;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Skills;

namespace MelleLio.Game.Mechanics.Interactables
{
    [HideMonoScript]
    public class Craftbench : InteractionLogic
    {
        public EnvironmentCore EnviCoreInstance { get; private set; }
        /// <summary>
        /// Set through InputTool and reset to null on Initialize and Deinitialize. Craft reads it
        /// to find and apply tool decay.
        /// </summary>
        public EquipmentItemRuntime CraftingTool { get; set; }
        public EquipmentItemDecayOverrideBundle CraftToolsDecayOverride => craftToolsDecayOverride;

        [Title("Craftbench Settings")]
        [InlineEditor] [Required] [SerializeField] private EquipmentItemDecayOverrideBundle craftToolsDecayOverride;
        [InlineEditor] [Required] [SerializeField] private StatModifierBundle statModifiersCrafting;
        
        [Title("Tracking settings")]
        [SerializeField] private string sessionTrackingOnCraft;
        [SerializeField] private string sessionTrackingOnCraftCraftbench;
        
        [Title("Skills Integration")]
        [FormerlySerializedAs("skillMending")] [SerializeField] private Skill skillCrafting;

        /// <summary>
        /// Re-reads the environment singleton on every enable, so a re-enabled bench picks up the
        /// current instance.
        /// </summary>
        protected void OnEnable()
        {
            EnviCoreInstance = EnvironmentCore.Instance;
        }

        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivorCoreInstance);

            CraftingTool = null;
        }

        public override void Deinitialize()
        {
            base.Deinitialize();

            CraftingTool = null;
        }

        public void InputTool(EquipmentItemRuntime tool)
        {
            CraftingTool = tool;
        }

        /// <summary>
        /// All-or-nothing check: a required blueprint must be present first, then every ingredient
        /// stack must be present in its full count. The first missing stack ends the loop with
        /// false.
        /// </summary>
        public bool CanCraft(CraftingRecipe craftRecipe)
        {
            if (craftRecipe.RequiresBlueprint)
            {
                if (!SurvivorEquipmentInstance.ContainsItem(craftRecipe.RequiredBlueprint, 1.0f))
                {
                    return false;
                }
            }
            
            bool finalResult = true;

            foreach (EquipmentItemStack itemStack in craftRecipe.RequiredItems)
            {
                if (!SurvivorEquipmentInstance.ContainsItem(itemStack.ItemReference, itemStack.Count, 1.0f))
                {
                    finalResult = false;
                    break;
                }
            }
            
            return finalResult;
        }

        /// <summary>
        /// Does nothing when CanCraft fails. The result item is created before the ingredients are
        /// removed, and the stat, skill and tool-decay steps run only after a successful swap.
        /// </summary>
        public void Craft(CraftingRecipe craftRecipe)
        {
            if (CanCraft(craftRecipe))
            {
                SurvivorEquipmentInstance.CreateAndAddItem(craftRecipe.ResultItem.ItemReference, craftRecipe.ResultItem.Count);
            
                foreach (EquipmentItemStack itemStack in craftRecipe.RequiredItems)
                {
                    SurvivorEquipmentInstance.RemoveItem(itemStack.ItemReference, itemStack.Count);
                }

                SurvivorCoreInstance.SurvivorHealthInstance.RuntimeStatModifiers.Add(statModifiersCrafting);
                SurvivorCoreInstance.SurvivorHealthInstance.RuntimeStatModifiers.Remove(statModifiersCrafting);
                
                if (sessionTrackingOnCraft != string.Empty)
                {
                    SessionManager.Instance.StatsAddValue(sessionTrackingOnCraft, 1);
                }
        
                if (sessionTrackingOnCraftCraftbench != string.Empty)
                {
                    SessionManager.Instance.StatsAddValue(sessionTrackingOnCraftCraftbench, 1);
                }
                
                // Each successful craft adds exactly one point to the crafting skill, whatever the
                // recipe.
                SurvivorSkillsInstance.AddPoints(skillCrafting, 1);
                
                // Find returns the first override matching the tool. With no match, or a match
                // whose override is switched off, the tool gets default active decay; otherwise it
                // loses the fixed decayActive amount.
                EquipmentItemDecayOverride decayOverride = CraftToolsDecayOverride.DecayOverrides.Find(x => x.equipmentItem == CraftingTool.Reference);
                
                if (decayOverride == null || !decayOverride.overrideDecayActive)
                {
                    SurvivorEquipmentInstance.DecayAddActive(CraftingTool, false, 1.0f);
                    return;
                }
                
                SurvivorEquipmentInstance.DecayAddFixed(CraftingTool, decayOverride.decayActive, 1.0f);
                return;
            }
        }
    }
}
