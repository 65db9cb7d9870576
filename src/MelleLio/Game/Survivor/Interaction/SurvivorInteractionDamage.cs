/*
 * Takes damage to the survivor from the EmeraldAI player-damage hook and from other game sources,
 * lowers it by clothing protection, and forwards it to SurvivorHealth as a health stat loss plus
 * optional health and wellbeing actions, each gated by an inspector flag. Sibling survivor
 * components are cached in OnEnable. HandleEffects then uses them to play a random damage
 * animation, a random sound and an effect chosen by damage type. Combat start and end only raise
 * inspector events, and the animal-hit callback awards archery points for ranged items.
 */
using EmeraldAI;
using MelleLio.Game.Survivor.Animation;
using MelleLio.Game.Survivor.Audio;
using MelleLio.Game.Survivor.Effects;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Skills;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
namespace MelleLio.Game.Survivor.Interaction
{

    /// <summary>
    /// Requires SurvivorCore on the same object. The other survivor components are found with
    /// GetComponent in OnEnable and are not required by attribute.
    /// </summary>
    [RequireComponent(typeof(SurvivorCore))]
    [HideMonoScript]
    public class SurvivorInteractionDamage : EmeraldAIPlayerDamage
    {
        /// <summary>
        /// takeDamage gates the health stat loss. takeHealthActions gates the health and wellbeing
        /// actions and the repeated-hit wellbeing check.
        /// </summary>
        [OnInspectorGUI("DrawTitle", false)]
        [SerializeField] bool takeDamage = false;
        [SerializeField] bool takeHealthActions = false;
        [SerializeField] UnityEvent onCombatStartEvents;
        [SerializeField] UnityEvent onCombatEndEvents;

        [HeaderAttribute("Health settings")]
        [SerializeField][Range(0.0f, 1.0f)] float onAnimalAttackLowHealthValue = 0.3f;
        [SerializeField] WellbeingAction onAnimalAttackLowWellbeing = null;
        [SerializeField] WellbeingAction onAnimalKilledWellbeing = null;

        [HeaderAttribute("Animation Settings")]
        [SerializeField] List<string> onDamageAnimation = null;

        [SerializeField] List<AudioClip> onDamageAudio = null;

        [SerializeField] string onDamageEffect = null;
        [SerializeField] string onBurnEffect = null;
        [SerializeField] string onFallEffect = null;

        [HeaderAttribute("Skills Settings")]
        [SerializeField] Skill skillArchery = null;

        #region Enums
        public enum DamageType
        {
            Hit,
            Fall,
            Burn
        }
        #endregion

        #region Runtime fields
        public bool TakeDamage { get { return takeDamage; } }
        public bool TakeHealthActions { get { return takeHealthActions; } }
        public SurvivorHealth SurvivorHealthInstance { get; set; }
        public SurvivorAnimator SurvivorAnimatorInstance { get; set; }
        public SurvivorAudio SurvivorAudioInstance { get; set; }
        public SurvivorEffects SurvivorEffectsInstance { get; set; }
        public SurvivorSkills SurvivorSkillsInstance { get; set; }
        /// <summary>
        /// Time of the last hit counted for the repeated-hit check in the AI overload.
        /// </summary>
        private float TimeLastHit { get; set; }
        public bool InCombat { get; private set; }
        #endregion

        /// <summary>
        /// Looks up only references that are still unassigned, so references set from outside
        /// before enabling are kept.
        /// </summary>
        private void OnEnable()
        {
            if (SurvivorHealthInstance == null)
            {
                SurvivorHealthInstance = GetComponent<SurvivorHealth>();
            }

            if (SurvivorAnimatorInstance == null)
            {
                SurvivorAnimatorInstance = GetComponent<SurvivorAnimator>();
            }

            if (SurvivorAudioInstance == null)
            {
                SurvivorAudioInstance = GetComponent<SurvivorAudio>();
            }

            if (SurvivorEffectsInstance == null)
            {
                SurvivorEffectsInstance = GetComponent<SurvivorEffects>();
            }

            if (SurvivorSkillsInstance == null)
            {
                SurvivorSkillsInstance = GetComponent<SurvivorSkills>();
            }
        }

        public void CombatStart(Transform aiTransform)
        {
            onCombatStartEvents.Invoke();
        }

        public void CombatEnd(Transform aiTransform)
        {
            onCombatEndEvents.Invoke();
        }
        /// <summary>
        /// Runs the base EmeraldAI handling first, then passes the attacker's AIAgent along. An
        /// attacker without one gives null, and the next overload returns immediately.
        /// </summary>
        public override void SendPlayerDamage(int DamageAmount, Transform Target, EmeraldAISystem EmeraldComponent, bool CriticalHit = false)
        {
            base.SendPlayerDamage(DamageAmount, Target, EmeraldComponent, CriticalHit);

            var aiInstance = EmeraldComponent.GetComponent<AIAgent>();
            SendPlayerDamage(DamageAmount, aiInstance);
        }

        public void SendPlayerDamage(int damageAmount, AIAgent damageIssuer)
        {
            if (damageIssuer == null)
            {
                return;
            }

            var healthAction = damageIssuer.OnAttackPlayerHealthAction;
            var wellbeingAction = damageIssuer.OnAttackPlayerWellbeingAction;

            // The protection bonus lowers damage proportionally: with a bonus of 0.4, damage 50
            // becomes 30.
            var protectionMultiplier = 1.0f - SurvivorEquipment.Instance.ClothingGetProtectionBonus();
            var damageAmountClamped = (float)damageAmount * protectionMultiplier;

            //When wearing protective item take less damage (increased tolerance)

            if (TakeHealthActions && healthAction != null)
            {
                SurvivorHealthInstance.TriggerHealthAction(healthAction);
            }

            if (TakeHealthActions && wellbeingAction != null)
            {
                SurvivorHealthInstance.OnWellbeingEffect(wellbeingAction);
            }

            if (TakeDamage)
            {
                // Damage is divided by 100 before being subtracted, so 30 damage removes 0.3 from
                // the health stat.
                SurvivorHealthInstance.StatAddValue("health", -(damageAmountClamped / 100.0f));
            }

            //Check repeated hits
            if (Time.time - TimeLastHit < 7.0f && takeHealthActions)
            {
                // A hit within 7 seconds of the recorded one applies the low-wellbeing action and
                // resets the time to 0. The next hit is then measured from time 0, and once the
                // game clock is past 7 seconds it records a fresh time instead of triggering
                // again.
                SurvivorHealthInstance.OnWellbeingEffect(onAnimalAttackLowWellbeing);
                TimeLastHit = 0.0f;
            }
            else
            {
                TimeLastHit = Time.time;
            }

            HandleEffects(DamageType.Hit);
        }

        /// <summary>
        /// Used by non-AI sources that supply the damage type and optional actions. This overload
        /// does no repeated-hit tracking.
        /// </summary>
        public void SendPlayerDamage(int damageAmount, DamageType damageType, Action healthAction = null, WellbeingAction wellbeingAction = null)
        {
            var protectionMultiplier = 1.0f - SurvivorEquipment.Instance.ClothingGetProtectionBonus();
            var damageAmountClamped = (float)damageAmount * protectionMultiplier;

            //When wearing protective item take less damage (increased tolerance)

            if (TakeHealthActions && healthAction != null)
            {
                SurvivorHealthInstance.TriggerHealthAction(healthAction);
            }

            if (TakeHealthActions && wellbeingAction != null)
            {
                SurvivorHealthInstance.OnWellbeingEffect(wellbeingAction);
            }

            if (TakeDamage)
            {
                SurvivorHealthInstance.StatAddValue("health", -(damageAmountClamped / 100.0f));
            }

            HandleEffects(damageType);
        }

        /// <summary>
        /// Picks one random animation and one random clip, skipping a part when its list is empty.
        /// The effect name is then chosen by damage type.
        /// </summary>
        void HandleEffects(DamageType damageType)
        {
            //Animation
            var animationIndex = UnityEngine.Random.Range(0, onDamageAnimation.Count);
            if (onDamageAnimation.Count > 0)
            {
                SurvivorAnimatorInstance.PlayAnimation(onDamageAnimation[animationIndex]);
            }
            //Audio
            var audioIndex = UnityEngine.Random.Range(0, onDamageAudio.Count);
            if (onDamageAudio.Count > 0)
            {
                SurvivorAudioInstance.GenericPlay(onDamageAudio[audioIndex]);
            }

            switch (damageType)
            {
                case DamageType.Hit:
                    SurvivorEffectsInstance.PlayEffect(onDamageEffect);
                    break;
                case DamageType.Fall:
                    SurvivorEffectsInstance.PlayEffect(onFallEffect);
                    break;
                case DamageType.Burn:
                    SurvivorEffectsInstance.PlayEffect(onBurnEffect);
                    break;
            }
        }

        /// <summary>
        /// Only ranged equipable items count: each hit adds one archery point, and a kill with one
        /// also applies the kill wellbeing action.
        /// </summary>
        public void OnAnimalHitCallback(bool kill, EquipmentItem inflictingItem, float distance)
        {
            //Archery skill 
            if (inflictingItem.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Ranged))
            {
                SurvivorSkillsInstance.AddPoints(skillArchery, 1);
                if (kill)
                {
                    SurvivorHealthInstance.OnWellbeingEffect(onAnimalKilledWellbeing);
                }
            }
        }
    }

}
