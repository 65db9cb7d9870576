// Stand-in for Emerald AI's EmeraldAIEventsManager: the calls the game makes to steer an agent, applied to its EmeraldAISystem.
using UnityEngine;

namespace EmeraldAI
{
    public class EmeraldAIEventsManager : MonoBehaviour
    {
        private EmeraldAISystem System
        {
            get { return GetComponent<EmeraldAISystem>(); }
        }

        public void ChangeBehavior(EmeraldAISystem.CurrentBehavior behavior)
        {
            System.Behavior = behavior;
        }

        public void ChangeConfidence(EmeraldAISystem.ConfidenceType confidence)
        {
            System.Confidence = confidence;
        }

        public void SetCombatTarget(Transform target)
        {
            System.SetCombatTarget(target);
        }

        public void SetDestination(Transform target)
        {
            System.SetDestination(target);
        }

        public void SetDestinationPosition(Vector3 position)
        {
            System.SetDestination(position);
        }

        public void SetDynamicWanderPosition(Transform origin)
        {
            System.SetWanderOrigin(origin);
        }

        public void UpdateDynamicWanderPosition()
        {
            System.UpdateWanderOrigin();
        }

        public void KillAI()
        {
            System.Kill();
        }

        public void ResetAI()
        {
            System.ResetState();
        }

        /// <summary>
        /// Plays whatever clip the agent's AudioSource already holds, or nothing without one, where
        /// Emerald AI picks from the agent's own warning sounds.
        /// </summary>
        public void PlayWarningSound()
        {
            AudioSource audioSource = GetComponent<AudioSource>();
            if (audioSource != null)
            {
                audioSource.Play();
            }
        }
    }
}
