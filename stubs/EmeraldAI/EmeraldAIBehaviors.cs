// Stand-in for Emerald AI's EmeraldAIBehaviors: switches the agent between its combat state and its default (wandering) state.
using UnityEngine;

namespace EmeraldAI
{
    public class EmeraldAIBehaviors : MonoBehaviour
    {
        public void ActivateCombatState()
        {
            GetComponent<EmeraldAISystem>().CombatStateActive = true;
        }

        public void DefaultState()
        {
            GetComponent<EmeraldAISystem>().ReturnToDefault();
        }
    }
}
