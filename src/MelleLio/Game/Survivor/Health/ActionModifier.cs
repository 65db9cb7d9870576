/*
 * Describes one health effect, chosen by its effect type, that an action applies to a
 * SurvivorHealth. Inspector fields are grouped per effect type, and Odin's ShowIf shows only the
 * group that matches effectType, while the ValidateInput methods flag a missing target for that
 * type. At runtime ApplyTo first rolls against chance. It then dispatches on the type to one
 * SurvivorHealth call or, for StatMod, registers a timed bundle in the health's runtime modifier
 * list. The second ApplyTo overload divides the two numeric amounts by a divider and otherwise
 * behaves the same.
 */
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health
{
    [System.Serializable, GUIColor(0,1,1,1)]
    public class ActionModifier
    {
        /// <summary>
        /// Only one value applies per instance; fields that belong to the other types stay
        /// serialized but ApplyTo ignores them.
        /// </summary>
        public enum ActionEffectType { Affliction, AfflictionRisk, AfflictionReset, Treatment, TreatmentConsumable, Wellbeing, Stat, None, StatMod}


        #region Values        
        #region private values
        /// <summary>
        /// Hidden in the inspector and assigned only by the constructor in this code, so an
        /// instance's type is fixed once created; with the default None, a successful roll in
        /// ApplyTo changes nothing.
        /// </summary>
        [SerializeField, HideInInspector]
        private ActionEffectType effectType = ActionEffectType.None;
        [Title("Affliction Toggle Effect")]
        [SerializeField, ShowIf("effectType", ActionEffectType.Affliction), ValidateInput("ValidateAffliction")]
        private Affliction afflictionTarget;
        /// <summary>
        /// True makes ApplyTo call AfflictionEnable on the target; false makes it call
        /// AfflictionDisable.
        /// </summary>
        [SerializeField, ShowIf("effectType", ActionEffectType.Affliction)]
        private bool afflictionValue = true;
        [Title("Risk Toggle Effect")]
        [SerializeField, ShowIf("effectType", ActionEffectType.AfflictionRisk), ValidateInput("ValidateAffliction")]
        private Affliction riskTarget;        
        [SerializeField, ShowIf("effectType", ActionEffectType.AfflictionRisk)]
        private float riskValue;
        /// <summary>
        /// Passed unchanged as the third argument of AfflictionAddRisk; how it limits the added
        /// risk is decided by that method.
        /// </summary>
        [SerializeField, ShowIf("effectType", ActionEffectType.AfflictionRisk)]
        private bool onlyIfActive;
        [Title("Affliction Reset Effect")]
        [SerializeField, ShowIf("effectType", ActionEffectType.AfflictionReset), ValidateInput("ValidateAffliction")]
        private Affliction afflictionResetTarget;
        [Title("Treatment Effect")]
        [SerializeField, ShowIf("effectType", ActionEffectType.Treatment), ValidateInput("ValidateTreatment")]
        private string treatmentTarget;
        [Title("Treatment Consumable Effect")]
        [SerializeField, ShowIf("effectType", ActionEffectType.TreatmentConsumable), ValidateInput("ValidateItem")]
        private EquipmentItem consumableReference;
        [Title("Wellbeing Effect")]
        [SerializeField, ShowIf("effectType", ActionEffectType.Wellbeing), ValidateInput("ValidateWellbeing")]
        private WellbeingAction wellbeingEffectReference;        
        [Title("Stat Effect")]
        [ValidateInput("ValidateStat")]
        [SerializeField, ShowIf("effectType", ActionEffectType.Stat)]
        private Stat statTarget;
        /// <summary>
        /// ApplyTo adds this to the stat as it is, and the divider overload divides it first; the
        /// inspector keeps it between -1 and 1.
        /// </summary>
        [SerializeField, ShowIf("effectType", ActionEffectType.Stat), Range(-1f,1f)]
        private float statModifierValue;
        /// <summary>
        /// Must be non-null and use timeouts, or ApplyTo logs a warning and returns without
        /// applying it.
        /// </summary>
        [Title("Stat Modifier Effect")]
        [SerializeField, ShowIf("effectType", ActionEffectType.StatMod), Required]
        private StatModifierBundle statModifierBundle;
        /// <summary>
        /// Probability from 0 to 1 that an ApplyTo call has any effect; the default of 1 applies on
        /// every call.
        /// </summary>
        [SerializeField, Range(0f,1f), Space]
        private float chance = 1f;
        #endregion
        #region public values        
        public ActionEffectType EffectType { get => effectType; }
        public Affliction AfflictionTarget { get => afflictionTarget; }
        public bool AfflictionValue { get => afflictionValue; }
        public Affliction RiskTarget { get => riskTarget; }
        public float RiskValue { get => riskValue; }
        public Affliction AfflictionResetTarget { get => afflictionResetTarget; }
        public string TreatmentTarget { get => treatmentTarget; }
        public WellbeingAction WellbeingEffectReference { get => wellbeingEffectReference; }
        public EquipmentItem ConsumableReference { get => consumableReference; }
        public Stat StatTarget { get => statTarget; }
        public float StatModifierValue { get => statModifierValue; }
        /// <summary>
        /// The only property with a setter, so callers can change the risk condition on an existing
        /// instance.
        /// </summary>
        public bool OnlyIfActive { get => onlyIfActive; set => onlyIfActive = value; }

        #endregion        
        #endregion
        
        #region Instantiation
        /// <summary>
        /// The other fields keep their initializers: chance 1, afflictionValue true, and type
        /// defaults for the rest.
        /// </summary>
        public ActionModifier(ActionEffectType type)
        {
            effectType = type;
        }
        #endregion

        #region Core Logic
        /// <summary>
        /// Rolls once per call. Random.Range(0f, 1f) can return exactly 1, and the 0.001 margin
        /// keeps that roll from failing when chance is 1. With chance 0.25, the effect applies for
        /// rolls below 0.251. Effect types that have no case here, such as None, leave the health
        /// unchanged.
        /// </summary>
        public virtual void ApplyTo(SurvivorHealth survivorHealthInstance)
        {
            if (Random.Range(0f, 1f) >= (chance + 0.001f))
                return;

            switch (EffectType)
            {
                case ActionEffectType.Affliction:
                    if (AfflictionValue)
                        survivorHealthInstance.AfflictionEnable(AfflictionTarget.Id);
                    else
                        survivorHealthInstance.AfflictionDisable(AfflictionTarget.Id);
                    break;
                case ActionEffectType.AfflictionRisk:
                    survivorHealthInstance.AfflictionAddRisk(RiskTarget.Id, RiskValue, OnlyIfActive);
                    break;
                case ActionEffectType.AfflictionReset:
                    survivorHealthInstance.AfflictionReset(AfflictionResetTarget.Id);
                    break;
                case ActionEffectType.Treatment:
                    survivorHealthInstance.TreatmentToggle(TreatmentTarget);
                    break;
                case ActionEffectType.Wellbeing:
                    survivorHealthInstance.OnWellbeingEffect(WellbeingEffectReference);
                    break;
                case ActionEffectType.Stat:
                    survivorHealthInstance.StatAddValue(StatTarget.Id, StatModifierValue, false);
                    break;
                case ActionEffectType.StatMod:
                    {
                        // A missing bundle, or one without timeouts, returns from ApplyTo after
                        // logging a warning, so nothing is added.
                        if (statModifierBundle == null || statModifierBundle.UseTimeout == false)
                        {
                            Debug.LogWarning("Stat modifier bundle in actions invalid. Must be a valid bundle instance andMUST use timeouts!!!");
                            return;
                        }

                        // Restarts the bundle's timeout with its own MinutesToTimeout on every
                        // application, even when the bundle is already in the list.
                        statModifierBundle.SetupTimeout(statModifierBundle.MinutesToTimeout);
                        // The Contains check keeps one entry per bundle, so a repeated application
                        // restarts the existing entry's timeout rather than stacking a second
                        // copy.
                        if (survivorHealthInstance.RuntimeStatModifiers.Contains(statModifierBundle) == false)
                        {
                            survivorHealthInstance.RuntimeStatModifiers.Add(statModifierBundle);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Same roll and dispatch as the one-argument ApplyTo, but only the risk and stat amounts
        /// are divided; toggles, resets, treatments, wellbeing and bundles apply in full. Example:
        /// a riskValue of 0.6 with a divider of 3 adds 0.2 risk. A divider of 0 makes the float
        /// division give infinity or NaN.
        /// </summary>
        public virtual void ApplyTo(SurvivorHealth survivorHealthInstance, float divider)
        {
            if (Random.Range(0f, 1f) >= (chance + 0.001f))
                return;

            switch (EffectType)
            {
                case ActionEffectType.Affliction:
                    if (AfflictionValue)
                        survivorHealthInstance.AfflictionEnable(AfflictionTarget.Id);
                    else
                        survivorHealthInstance.AfflictionDisable(AfflictionTarget.Id);
                    break;
                case ActionEffectType.AfflictionRisk:
                    survivorHealthInstance.AfflictionAddRisk(RiskTarget.Id, RiskValue / divider, OnlyIfActive);
                    break;
                case ActionEffectType.AfflictionReset:
                    survivorHealthInstance.AfflictionReset(AfflictionResetTarget.Id);
                    break;
                case ActionEffectType.Treatment:
                    survivorHealthInstance.TreatmentToggle(TreatmentTarget);
                    break;
                case ActionEffectType.Wellbeing:
                    survivorHealthInstance.OnWellbeingEffect(WellbeingEffectReference);
                    break;
                case ActionEffectType.Stat:
                    survivorHealthInstance.StatAddValue(StatTarget.Id, StatModifierValue / divider, false);
                    break;
                case ActionEffectType.StatMod:
                    {
                        if (statModifierBundle == null || statModifierBundle.UseTimeout == false)
                        {
                            Debug.LogWarning("Stat modifier bundle in actions invalid. Must be a valid bundle instance andMUST use timeouts!!!");
                            return;
                        }

                        statModifierBundle.SetupTimeout(statModifierBundle.MinutesToTimeout);
                        if (survivorHealthInstance.RuntimeStatModifiers.Contains(statModifierBundle) == false)
                        {
                            survivorHealthInstance.RuntimeStatModifiers.Add(statModifierBundle);
                        }
                    }
                    break;

            }
        }
        #endregion

        #region Editor Logic
        /// <summary>
        /// Ignores its argument and checks the target field for the current effect type, so one
        /// validator serves all three affliction fields; types with no affliction field always
        /// pass.
        /// </summary>
        private bool ValidateAffliction(Affliction value)
        {            
            if (EffectType == ActionEffectType.Affliction)            
                return AfflictionTarget != null;            
            else if (EffectType == ActionEffectType.AfflictionReset)            
                return AfflictionResetTarget != null;
            else            
                return (effectType == ActionEffectType.AfflictionRisk) ? RiskTarget != null : true;
        }
        /// <summary>
        /// Each of these validators returns true unless the modifier's type needs that field and
        /// the value is null, so unused fields never show an error.
        /// </summary>
        private bool ValidateWellbeing(WellbeingAction value)
        {
            return value != null || EffectType != ActionEffectType.Wellbeing;
        }
        private bool ValidateTreatment(AfflictionTreatment value)
        {
            return value != null || EffectType != ActionEffectType.Treatment;
        }
        private bool ValidateItem(EquipmentItem value)
        {
            return value != null || EffectType != ActionEffectType.TreatmentConsumable;
        }
        private bool ValidateStat(Stat value)
        {
            return value != null || EffectType != ActionEffectType.Stat;
        }
        #endregion
    }
}
