/*
 * Deals repeated burn damage to a survivor whose CharacterController enters this trigger collider.
 * Entering starts a coroutine that ticks once per second while that survivor stays tracked, and
 * leaving stops it. IsActive is checked when tracking starts and again on each damage tick, but
 * not on exit.
 */
using MelleLio.Game.Survivor.Health;
using System.Collections;
using UnityEngine;

namespace MelleLio.Game.Survivor.Interaction
{
    [RequireComponent(typeof(Collider))]
    public class SurvivorDamageVolume : MonoBehaviour
    {
        [SerializeField]
        [Range(0f, 1f)]
        private float damagePerSecond;

        [SerializeField]
        private Action healthActionPerSecond;

        /// <summary>
        /// Number of one-second ticks between damage hits, used as a modulo divisor, so it must be
        /// at least 1; with 3, damage lands on ticks 3, 6, 9 and so on.
        /// </summary>
        [SerializeField]
        private int secondsInterval = 1;

        public float DamagePerSecond
        {
            get
            {
                return damagePerSecond;
            }
        }

        public Action HealthActionPerSecond
        {
            get
            {
                return healthActionPerSecond;
            }
        }

        private SurvivorInteractionDamage SurvivorInteractionInstance { get; set; }

        private int SurvivorInteractionInstanceSeconds { get; set; }

        private Coroutine DamageRoutine { get; set; }

        public bool IsActive { get; set; }

        public void OnTriggerEnter(Collider other)
        {
            if (!IsActive)
            {
                return;
            }
            SurvivorInteractionDamage component = other.GetComponent<SurvivorInteractionDamage>();
            // Only the CharacterController collider counts, so other colliders on the same
            // survivor do not start tracking; a new entrant replaces any tracked one and restarts
            // both the tick count and the coroutine.
            if (component != null && other is CharacterController)
            {
                SurvivorInteractionInstance = component;
                SurvivorInteractionInstanceSeconds = 0;
                if (DamageRoutine != null)
                {
                    StopCoroutine(DamageRoutine);
                    DamageRoutine = null;
                }
                DamageRoutine = StartCoroutine(DamageRoutineTask());
            }
        }

        public void OnTriggerExit(Collider other)
        {
            // Only the tracked survivor leaving stops the damage, so other colliders leaving are
            // ignored.
            if (other.GetComponent<SurvivorInteractionDamage>() == SurvivorInteractionInstance)
            {
                SurvivorInteractionInstance = null;
                if (DamageRoutine != null)
                {
                    StopCoroutine(DamageRoutine);
                    DamageRoutine = null;
                }
            }
        }

        private IEnumerator DamageRoutineTask()
        {
            while (SurvivorInteractionInstance != null)
            {
                yield return new WaitForSeconds(1f);
                SurvivorInteractionInstanceSeconds++;
                if (IsActive && SurvivorInteractionInstanceSeconds % secondsInterval == 0)
                {
                    // The 0 to 1 value is scaled to an integer, so 0.25 becomes 25 burn damage per
                    // hit.
                    SurvivorInteractionInstance.SendPlayerDamage(Mathf.RoundToInt(DamagePerSecond * 100f), SurvivorInteractionDamage.DamageType.Burn, HealthActionPerSecond, null);
                }
            }
            // Clears the handle so later enters and exits do not try to stop a finished coroutine.
            DamageRoutine = null;
        }
    }
}
