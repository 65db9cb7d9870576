// Stand-in for Emerald AI's EmeraldAIPlayerDamage: the player's hook that an attacking agent calls with the damage it deals; the game overrides it.
using UnityEngine;

namespace EmeraldAI
{
    public class EmeraldAIPlayerDamage : MonoBehaviour
    {
        public virtual void SendPlayerDamage(int DamageAmount, Transform Target, EmeraldAISystem EmeraldComponent, bool CriticalHit = false)
        {
        }
    }
}
