/*
 * Holds the runtime form of a WellbeingState and listens to environment time. Activation triggers
 * the activation actions through SurvivorHealth.TriggerHealthAction, then rebuilds a runtime
 * StatModifierBundle registered in SurvivorHealth.RuntimeStatModifiers under
 * "<Data.Id>_statModifierBundle". Passive modifiers are added once at activation. Modifiers with a
 * time-based UpdateType are re-applied every environment minute while Active. Deactivation empties
 * the bundle but leaves it registered, so the next activation reuses it.
 */
using MelleLio.Engine.Environment;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health
{
    public class WellbeingStateRuntime : IEnvironmentTimeListener
    {
        #region Data
        [ShowInInspector, HideInEditorMode, ReadOnly] public WellbeingState Data { get; set; }
        /// <summary>
        /// The setter is public. Minute updates run only while this is true.
        /// </summary>
        [ShowInInspector, HideInEditorMode, ReadOnly] public bool Active { get; set; }
        public StatModifierBundle ModifiersInstance { get; set; }
        public SurvivorHealth SurvivorHealth { get; set; }
        #endregion

        // Constructor
        public WellbeingStateRuntime(WellbeingState Data, SurvivorHealth survivorHealthInstance)
        {
            this.Data = Data;
            this.SurvivorHealth = survivorHealthInstance;
        }

        public void OnActivate()
        {
            Active = true;

            foreach (var healthAction in Data.ActionsOnActivate)
            {
                this.SurvivorHealth.TriggerHealthAction(healthAction);
            }

            if (Data.StatModifierBundle != null)
            {
                // Example: Data.Id "sick" looks up or creates the bundle
                // "sick_statModifierBundle", so repeated activations reuse one registered object.
                ModifiersInstance = SurvivorHealth.RuntimeStatModifiers.Find(x => x.BundleId == Data.Id + "_statModifierBundle");
                if (ModifiersInstance == null)
                {
                    ModifiersInstance = ScriptableObject.CreateInstance<StatModifierBundle>();
                    ModifiersInstance.BundleId = Data.Id + "_statModifierBundle";
                    SurvivorHealth.RuntimeStatModifiers.Add(ModifiersInstance);
                }

                // Clearing before rebuilding keeps a re-activation from duplicating modifier
                // copies.
                ModifiersInstance.BundleContents.Clear();

                for (int i = 0; i < Data.StatModifierBundle.Count; i++)
                {
                    var sm = Data.StatModifierBundle[i];
                    var smInstance = ScriptableObject.CreateInstance<StatModifier>();
                    smInstance.SetupFrom(sm);
                    smInstance.Reset();

                    // The index suffix gives each copy a unique key even when several modifiers
                    // target the same stat, e.g. "health_0" and "health_1".
                    smInstance.TargetStatId = smInstance.TargetStatReference.Id + "_" + i;

                    ModifiersInstance.BundleContents.Add(smInstance);
                }

                UpdateStatModifiers();
            }
        }

        public void OnDeactivate()
        {
            Active = false;
            if (Data.StatModifierBundle != null && ModifiersInstance != null)
                ModifiersInstance.BundleContents.Clear();
        }

        /// <summary>
        /// Adds Passive modifiers at full strength with no divider. It is called once per
        /// activation, after the bundle has been rebuilt.
        /// </summary>
        protected void UpdateStatModifiers()
        {
            if (Data.StatModifierBundle == null) return;

            for (int i = 0; i < Data.StatModifierBundle.Count; i++)
            {
                var sm = Data.StatModifierBundle[i];
                if (sm.behaviourType != StatModifier.modifierBehaviourType.Passive)
                    continue;

                var targetId = sm.TargetStatReference.Id + "_" + i;
                ModifiersInstance.AddMaxCap(targetId, sm.AddMaxCap);
                ModifiersInstance.AddMinCap(targetId, sm.AddMinCap);
                ModifiersInstance.AddGain(targetId, sm.AddGain);
                ModifiersInstance.AddGainMultiplier(targetId, sm.AddGainMultiplier);
                ModifiersInstance.AddLossMultiplier(targetId, sm.AddLossMultiplier);
            }
        }

        /// <summary>
        /// Applies to every modifier whose UpdateType matches updateEvent, whatever its
        /// behaviourType. Gain is set in per-60-minute terms: an onDay AddGain of 24 becomes 1.
        /// Caps are added as value/divider each minute: an onDay AddMaxCap of 1440 adds 1 per
        /// minute.
        /// </summary>
        protected void UpdateStatModifiers(StatModifier.modifierUpdateType updateEvent, float divider)
        {
            if (Data.StatModifierBundle == null) return;

            for (int i = 0; i < Data.StatModifierBundle.Count; i++)
            {
                var sm = Data.StatModifierBundle[i];
                if (sm.UpdateType != updateEvent)
                    continue;

                var numberOfTimesTocall = 1f;

                if (sm.UpdateType == StatModifier.modifierUpdateType.onMinute)
                    numberOfTimesTocall *= 60;
                else if (sm.UpdateType == StatModifier.modifierUpdateType.onDay)
                    numberOfTimesTocall /= 24;

                var targetId = sm.TargetStatReference.Id + "_" + i;

                ModifiersInstance.SetGain(targetId, sm.AddGain * numberOfTimesTocall);
                ModifiersInstance.AddMaxCap(targetId, sm.AddMaxCap / divider);
                ModifiersInstance.AddMinCap(targetId, sm.AddMinCap / divider);

                // Unlike the cap values, the gain and loss multipliers are set undivided.
                ModifiersInstance.SetGainMultiplier(targetId, sm.AddGainMultiplier);
                ModifiersInstance.SetLossMultiplier(targetId, sm.AddLossMultiplier);
            }
        }

        #region Time Listening
        /// <summary>
        /// Each minute all three update types are evaluated. The dividers 60 and 1440 spread hourly
        /// and daily cap changes across their minutes.
        /// </summary>
        public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            if (!Active) return;

            UpdateStatModifiers(StatModifier.modifierUpdateType.onMinute, 1f);
            UpdateStatModifiers(StatModifier.modifierUpdateType.onHour, 60f);
            UpdateStatModifiers(StatModifier.modifierUpdateType.onDay, 1440f);
        }

        public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {
            if (!Active) return;
        }

        public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {
            if (!Active) return;
        }
        #endregion
    }
}
