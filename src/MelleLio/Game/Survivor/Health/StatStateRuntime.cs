/*
 * Holds the runtime side of one StatState: its value range, an active flag and the minutes elapsed
 * since activation. Activation runs the activation actions, then builds a runtime
 * StatModifierBundle in SurvivorHealth.RuntimeStatModifiers with copies of each targeted modifier.
 * While the state is active, each minute tick runs delayed and hourly actions and pushes
 * time-based modifier values into that bundle. Deactivation empties the bundle, which stays
 * registered for reuse, then runs the deactivation actions. StatRuntime.HandleStates decides when
 * OnActivate and OnDeactivate are called and forwards the time ticks.
 */
using MelleLio.Engine.Environment;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health
{
    [Serializable]
    public class StatStateRuntime
    {
        #region Data
        [OdinSerialize, ShowInInspector, ReadOnly] public bool Active { get; private set; }
        [OdinSerialize, ShowInInspector, ReadOnly] public float CurrentRangeMin { get; private set; }
        /// <summary>
        /// This defaults to 1 until Reset copies the configured range from Data.
        /// </summary>
        [OdinSerialize, ShowInInspector, ReadOnly] public float CurrentRangeMax { get; private set; } = 1f;

        protected SurvivorHealth SurvivorHealth { get; private set; }
        protected StatModifierBundle ModifiersInstance { get; private set; }
        public int MinutesPassed { get; private set; }
        public StatState Data { get; private set; }
        #endregion

        public StatStateRuntime(StatState data, SurvivorHealth survivorHealth)
        {
            Data = data;
            this.SurvivorHealth = survivorHealth;
        }

        #region Activation/Deactivation
        public void OnActivate()
        {
            Active = true;
            // Resetting the counter makes delayed and hourly actions count from this activation.
            MinutesPassed = 0;

            Data.ActionsOnActivate?.ForEach(x => x.ApplyTo(this.SurvivorHealth));

            RefreshModifiers();
        }

        public void OnDeactivate()
        {
            Active = false;
            MinutesPassed = 0;

            if (Data.StatModifierBundle != null && ModifiersInstance != null)
                ModifiersInstance.BundleContents.Clear();

            Data.ActionsOnDeactivate?.ForEach(x => x.ApplyTo(this.SurvivorHealth));
        }

        /// <summary>
        /// Only the range bounds are restored; Active and MinutesPassed keep their values.
        /// </summary>
        public void Reset()
        {
            CurrentRangeMin = Data.RangeMin;
            CurrentRangeMax = Data.RangeMax;
        }

        #endregion

        /// <summary>
        /// The runtime bundle is looked up by BundleId, so states whose Data shares a bundle id
        /// share one runtime instance. Clearing it in one state removes the other's entries too.
        /// </summary>
        public void RefreshModifiers()
        {
            if (Data.StatModifierBundle == null) return;

            ModifiersInstance = SurvivorHealth.RuntimeStatModifiers.Find(x => x.BundleId == Data.StatModifierBundle.BundleId);

            if (ModifiersInstance == null)
            {
                ModifiersInstance = ScriptableObject.CreateInstance<StatModifierBundle>();
                ModifiersInstance.BundleId = Data.StatModifierBundle.BundleId;
                ModifiersInstance.name = Data.StatModifierBundle.BundleId;
                SurvivorHealth.RuntimeStatModifiers.Add(ModifiersInstance);
            }

            ModifiersInstance.BundleContents.Clear();

            for (int i = 0; i < Data.StatModifierBundle.BundleContents.Count; i++)
            {
                var sm = Data.StatModifierBundle.BundleContents[i];

                // A skipped entry still uses up its index, so the "_i" suffixes stay aligned with
                // the loops in UpdateStatModifiers.
                if (sm.TargetStatReference == null) continue;

                var smInstance = ScriptableObject.CreateInstance<StatModifier>();
                smInstance.SetupFrom(sm);
                smInstance.Reset();

                // Example: a modifier targeting "health" at index 2 gets target id "health_2". The
                // update loops rebuild the same key to address it.
                smInstance.TargetStatId = smInstance.TargetStatReference.Id + "_" + i;

                ModifiersInstance.BundleContents.Add(smInstance);
            }

            // A divider of 1 passes passive values at full strength.
            UpdateStatModifiers(1f);
        }

        /// <summary>
        /// Handles Passive modifiers only, adding each amount divided by divider to the entry for
        /// its indexed target id.
        /// </summary>
        protected void UpdateStatModifiers(float divider)
        {
            if (Data.StatModifierBundle == null) return;

            for (int i = 0; i < Data.StatModifierBundle.BundleContents.Count; i++)
            {
                var sm = Data.StatModifierBundle.BundleContents[i];

                if (sm.TargetStatReference == null) continue;

                var targetId = sm.TargetStatReference.Id + "_" + i;

                if (sm.behaviourType != StatModifier.modifierBehaviourType.Passive)
                    continue;

                ModifiersInstance.AddMaxCap(targetId, sm.AddMaxCap / divider);
                ModifiersInstance.AddMinCap(targetId, sm.AddMinCap / divider);
                ModifiersInstance.AddGain(targetId, sm.AddGain / divider);
                ModifiersInstance.AddGainMultiplier(targetId, sm.AddGainMultiplier / divider);
                ModifiersInstance.AddLossMultiplier(targetId, sm.AddLossMultiplier / divider);
            }
        }

        /// <summary>
        /// Handles ActiveDefault modifiers whose UpdateType matches updateEvent. Gain is set in
        /// per-60-minute terms: ×60 for onMinute, ×1 for onHour, /24 for onDay. Caps are added as
        /// value/divider on every call. Example: onHour with divider 60 adds AddMaxCap/60 each
        /// minute, which totals AddMaxCap over an hour.
        /// </summary>
        protected void UpdateStatModifiers(StatModifier.modifierUpdateType updateEvent, float divider)
        {
            if (Data.StatModifierBundle == null) return;

            for (int i = 0; i < Data.StatModifierBundle.BundleContents.Count; i++)
            {
                var sm = Data.StatModifierBundle.BundleContents[i];

                if (sm.UpdateType != updateEvent)
                    continue;

                if (sm.TargetStatReference == null) continue;

                switch (sm.behaviourType)
                {
                    case StatModifier.modifierBehaviourType.ActiveDefault:
                        {
                            var numberOfTimesTocall = 1f;

                            if (sm.UpdateType == StatModifier.modifierUpdateType.onMinute)
                                numberOfTimesTocall *= 60;
                            else if (sm.UpdateType == StatModifier.modifierUpdateType.onDay)
                                numberOfTimesTocall /= 24;

                            var targetId = sm.TargetStatReference.Id + "_" + i;

                            ModifiersInstance.SetGain(targetId, sm.AddGain * numberOfTimesTocall);
                            ModifiersInstance.AddMaxCap(targetId, sm.AddMaxCap / divider);
                            ModifiersInstance.AddMinCap(targetId, sm.AddMinCap / divider);
                            ModifiersInstance.SetGainMultiplier(targetId, sm.AddGainMultiplier / divider);
                            ModifiersInstance.SetLossMultiplier(targetId, sm.AddLossMultiplier / divider);
                        }
                        break;
                }
            }
        }

        #region Time Listening
        public void OnMinutePassed(EnvironmentCore enviCoreInstance)
        {
            if (!Active) return;

            MinutesPassed++;

            // Delayed actions fire exactly once, on the first minute past the delay. With a delay
            // of 30 they fire at minute 31 (31 > 30 and 30 <= 30) and not at minute 32.
            if (Data.UseDelayedActions && MinutesPassed > Data.ActionOnActivateDelayedTime && MinutesPassed - 1 <= Data.ActionOnActivateDelayedTime)
                Data.ActionsOnActivateDelayed?.ForEach(x => x.ApplyTo(this.SurvivorHealth));

            // Update actions run once per 60 active minutes: at minutes 60, 120 and so on.
            if (MinutesPassed % 60 == 0)
                Data.ActionsOnUpdate.ForEach(x => x.ApplyTo(this.SurvivorHealth));

            // ModifiersInstance stays null until RefreshModifiers finds a bundle. Each minute all
            // three update types are evaluated, with dividers that spread hour and day amounts per
            // minute.
            if (ModifiersInstance != null)
            {
                UpdateStatModifiers(StatModifier.modifierUpdateType.onMinute, 1f);
                UpdateStatModifiers(StatModifier.modifierUpdateType.onHour, 60f);
                UpdateStatModifiers(StatModifier.modifierUpdateType.onDay, 1440f);
            }
        }

        /// <summary>
        /// Hour and day ticks do nothing beyond checking Active; all timed work happens in
        /// OnMinutePassed.
        /// </summary>
        public void OnHourPassed(EnvironmentCore enviCoreInstance)
        {
            if (!Active) return;
        }

        public void OnDayPassed(EnvironmentCore enviCoreInstance)
        {
            if (!Active) return;
        }
        #endregion
    }
}
