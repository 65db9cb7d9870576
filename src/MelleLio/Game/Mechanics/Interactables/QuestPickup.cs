/*
 * Gives the survivor the configured item stacks, optionally only while some active, incomplete
 * quest has requiredQuestObj as its current objective. After giving the items it disables the
 * interaction and reports onPickupTrigger to the quest manager. When the requirement isn't met,
 * the interaction just ends and the pickup stays available.
 */
using System.Collections.Generic;
using System.Linq;
using MelleLio.Engine.Environment;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace MelleLio.Game.Mechanics.Interactables
{
    public class QuestPickup : InteractionLogic
    {
        /// <summary>
        /// FormerlySerializedAs keeps values that were serialized under the old field name
        /// "pilotItems".
        /// </summary>
        [Title("Effects settings")]
        [FormerlySerializedAs("pilotItems")]
        public List<EquipmentItemStack> yieldItems;

        public QuestObjective requiredQuestObj;
        public string onPickupTrigger;

        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivorCoreInstance, null);

            if (requiredQuestObj != null)
            {
                // Only each quest's current objective is compared, not its earlier or later ones.
                if (QuestManager.Instance.RuntimeQuests.Any(x => x.IsActive && !x.IsComplete && x.CurrentObjectiveRuntime.Data == requiredQuestObj))
                {
                    foreach (var stack in yieldItems)
                    {
                        // Each stack creates Count separate items; a stack with Count 3 makes
                        // three CreateAndAddItem calls.
                        for (int i = 0; i < stack.Count; i++)
                        {
                            SurvivorEquipmentInstance.CreateAndAddItem(stack.ItemReference);
                        }
                    }

                    InteractionEntity.InteractOver();
                    //Unavailable after use
                    InteractionEntity.IsInteractable = false;

                    QuestManager.Instance.OnObjectiveCustomTriggerTracked(onPickupTrigger);
                    return;
                }
            }
            else
            {
                foreach (var stack in yieldItems)
                {
                    for (int i = 0; i < stack.Count; i++)
                    {
                        SurvivorEquipmentInstance.CreateAndAddItem(stack.ItemReference);
                    }
                }
                InteractionEntity.InteractOver();
                //Unavailable after use
                InteractionEntity.IsInteractable = false;
                QuestManager.Instance.OnObjectiveCustomTriggerTracked(onPickupTrigger);
                return;
            }

            // Reached only when a requirement is set and no quest is on it.
            InteractionEntity.InteractOver();
        }
    }
}
