/*
 * Tries to start questTrigger; if QuestManager reports the start succeeded, the quest is tracked
 * and this object stops being interactable, otherwise it can be used again.
 */
using MelleLio.Engine.Environment;
using MelleLio.Game.Survivor;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace MelleLio.Game.Mechanics.Interactables
{
    [HideMonoScript]
    public class QuestStarter : InteractionLogic
    {
        [Title("Effects settings")]
        public Quest questTrigger;

        [MinValue(0f)]
        public float timeToPause;

        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivorCoreInstance, null);

            var value = QuestManager.Instance.QuestStart(questTrigger, false);
            // The interaction ends before tracking, whether or not the quest started.
            InteractionEntity.InteractOver();

            if (value)
            {
                QuestManager.Instance.QuestTrack(questTrigger, true);
                InteractionEntity.IsInteractable = false;
            }
        }

    }
}
