/*
 * Reports questTriggerString to the quest manager when any active, incomplete quest's current
 * objective has that trigger id. It can also remove the loot required by takeItemsFor from the
 * survivor, then invokes both events. With no matching quest, the interaction just ends.
 */
using System;
using System.Linq;
using MelleLio.Engine.Environment;
using MelleLio.Game.Survivor;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace MelleLio.Game.Mechanics.Interactables
{
    [HideMonoScript]
    public class QuestTrigger : InteractionLogic
    {
        [Title("Effects settings")]
        public string questTriggerString;
        public QuestObjective takeItemsFor;

        [MinValue(0f)]
        public float timeToPause;

        public bool onlyOnce = true;

        public UnityEvent onBeginEvent, onEndEvent;

        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivorCoreInstance, null);

            Interaction();
        }

        public void Interaction()
        {
            if (QuestManager.Instance.RuntimeQuests.Any(x => x.IsActive && !x.IsComplete && x.CurrentObjectiveRuntime.Data.TriggerId.Equals(questTriggerString)))
            {
                QuestManager.Instance.OnObjectiveCustomTriggerTracked(questTriggerString);

                if (takeItemsFor != null && takeItemsFor.ObjectiveKind == QuestObjective.ObjectiveType.Loot)
                {

                    // One removal attempt per required unit. A requirement of 3 calls FindItem
                    // three times, and items the survivor lacks are skipped without failing the
                    // interaction.
                    for (int i = 0; i < takeItemsFor.LootRequirement.Count; i++)
                    {
                        for (int j = 0; j < takeItemsFor.LootRequirement[i].Count; j++)
                        {
                            var result = SurvivorEquipmentInstance.FindItem(takeItemsFor.LootRequirement[i].ItemReference, 1f);

                            if (result != null)
                            {
                                SurvivorEquipmentInstance.RemoveItem(result);
                            }
                        }

                    }
                }


                InteractionEntity.InteractOver();

                // With onlyOnce false, the trigger can fire again while a matching objective
                // remains.
                if (onlyOnce)
                {
                    InteractionEntity.IsInteractable = false;
                }

                // Both events fire back to back, after the interaction has already ended.
                onBeginEvent.Invoke();
                onEndEvent.Invoke();
                return;
            }

            InteractionEntity.InteractOver();
        }

    }
}
