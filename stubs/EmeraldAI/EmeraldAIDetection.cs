// Stand-in for Emerald AI's EmeraldAIDetection: while enabled, an aggressive or alarmed agent without a target takes the nearest player within its detection radius.
using UnityEngine;

namespace EmeraldAI.Utility
{
    public class EmeraldAIDetection : MonoBehaviour
    {
        private const float ScanInterval = 0.5f;
        private float scanTimer;

        private void Update()
        {
            scanTimer += Time.deltaTime;
            if (scanTimer < ScanInterval)
            {
                return;
            }
            scanTimer = 0f;

            EmeraldAISystem system = GetComponent<EmeraldAISystem>();
            if (system == null || system.IsDead || system.CurrentTarget != null)
            {
                return;
            }
            if (system.Behavior != EmeraldAISystem.CurrentBehavior.Aggressive && !system.CombatStateActive)
            {
                return;
            }
            Transform nearest = null;
            float nearestDistance = system.DetectionRadius;
            // This stub picks the target by straight distance alone among EmeraldAIPlayerDamage
            // objects, unlike Emerald AI, whose detection also weighs layers, tags and field of
            // view.
            foreach (EmeraldAIPlayerDamage player in FindObjectsOfType<EmeraldAIPlayerDamage>())
            {
                float distance = Vector3.Distance(transform.position, player.transform.position);
                if (player.isActiveAndEnabled && distance <= nearestDistance)
                {
                    nearest = player.transform;
                    nearestDistance = distance;
                }
            }
            if (nearest != null)
            {
                system.SetCombatTarget(nearest);
            }
        }
    }
}
