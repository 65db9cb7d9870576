/*
 * Tracks one affliction on a survivor: whether it is active, how many in-game minutes it has run,
 * and two progress values kept between 0 and 1, treatment toward a cure and risk toward
 * escalation. AfflictionEnable runs its gate checks (blocking afflictions, difficulty, an
 * equipment immunity roll), builds a per-instance stat modifier bundle registered in the survivor
 * health's list, then resets the counters through AfflictionReinitialize. Each environment minute
 * advances the clock: non-risk kinds refresh their modifiers and fire periodic actions, while risk
 * kinds grow risk and may switch to a final affliction. Treatment calls and IncreaseRisk move the
 * progress values, and reaching the end of a track calls back into SurvivorHealth to disable this
 * affliction by id. Saveable snapshots the state and SetupFromSave copies the counters back.
 */
using MelleLio.Engine.Environment;
using MelleLio.Game.Difficulty;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health
{

    public class AfflictionRuntime : IEnvironmentTimeListener
    {
        #region Saveable
        /// <summary>
        /// Plain data snapshot of one runtime; the empty constructor allows filling the fields one
        /// by one.
        /// </summary>
        public class Saveable
        {
            public string id;
            public bool active;
            public int activeMinutes;
            public float riskProgress;
            public float treatmentProgress;

            public Saveable() { }

            /// <summary>
            /// Reads the id from Data, so Data must be set before taking a snapshot.
            /// </summary>
            public Saveable(AfflictionRuntime original)
            {
                this.id = original.Data.Id;
                this.active = original.Active;
                this.activeMinutes = original.PassedMinutes;
                this.riskProgress = original.RiskProgress;
                this.treatmentProgress = original.TreatmentProgress;
            }
        }

        /// <summary>
        /// Restores only the three counters, not Data or Active. AfflictionEnable ends with
        /// AfflictionReinitialize, which zeroes these values, so a restore has to come after
        /// enabling for the saved values to remain.
        /// </summary>
        public void SetupFromSave(Saveable save)
        {
            PassedMinutes = save.activeMinutes;
            RiskProgress = save.riskProgress;
            TreatmentProgress = save.treatmentProgress;
        }
        #endregion

        #region Runtime fields
        [ShowInInspector]
        [ReadOnly]
        public Affliction Data { get; set; }
        [ShowInInspector]
        [ReadOnly]
        public bool Active { get; set; } = false;
        [ShowInInspector]
        [ReadOnly]
        public int PassedMinutes { get; private set; } = 0;
        /// <summary>
        /// Whole hours by integer division: 150 minutes gives 2.
        /// </summary>
        public int PassedHours
        {
            get
            {
                return PassedMinutes / 60;
            }
        }
        /// <summary>
        /// Whole days taken from whole hours: 3000 minutes gives 50 hours, which gives 2 days.
        /// </summary>
        public int PassedDays
        {
            get
            {
                return (PassedHours / 24);
            }
        }
        /// <summary>
        /// Set at the start of AfflictionEnable. Treatment, risk and treated paths call into it, so
        /// AfflictionEnable must have run before them.
        /// </summary>
        public SurvivorHealth SurvivorHealth { get; private set; }
        /// <summary>
        /// Bundle owned by this instance and added to SurvivorHealth.RuntimeStatModifiers. It stays
        /// null for the risk kind or when Data has no stat modifiers, and both SetupStatModifiers
        /// overloads return early in that case.
        /// </summary>
        [ShowInInspector]
        [ReadOnly]
        public StatModifierBundle ModifiersInstance { get; private set; }

        /// <summary>
        /// Clamped to 0..1 after each treatment call; reaching 1 cures non-risk kinds.
        /// </summary>
        [ShowInInspector]
        [ReadOnly]
        public float TreatmentProgress { get; set; }
        /// <summary>
        /// Clamped to 0..1. For the risk kind it grows toward escalation, and dropping to 0 counts
        /// as cured.
        /// </summary>
        [ShowInInspector]
        [ReadOnly]
        public float RiskProgress { get; private set; }
        /// <summary>
        /// Used as the suffix of the bundle id, so a repeated enable can find the bundle made
        /// earlier.
        /// </summary>
        private Guid InstanceId { get; set; }
        #endregion

        public AfflictionRuntime(Affliction data)
        {
            this.Data = data;
            InstanceId = new Guid();
        }

        /// <summary>
        /// Returns early, leaving Active false, when any gate rejects the affliction.
        /// SurvivorHealth is assigned before the gates, so even a rejected enable leaves the
        /// reference set.
        /// </summary>
        public void AfflictionEnable(SurvivorHealth survivorHealthIstance)
        {
            SurvivorHealth = survivorHealthIstance;

            if (Data == null)
            {
                Debug.LogError("Trying to start affliction with invalid data.");
                return;
            }

            //Check if we should start or ignore 
            for (int i = 0; i < Data.TriggerBlockingAffliction.Count; i++)
            {
                // If any enabled affliction has Data that appears in the blocking list, enabling
                // is cancelled.
                var active = SurvivorHealth.EnabledAfflictions().Find(x => x.Data == Data.TriggerBlockingAffliction[i]);
                if (active != null)
                {
                    return;
                }
            }

            //Difficulty restrictions
            if (DifficultySystem.Instance.ProfilesBundle.DifficultyProfiles.IndexOf(DifficultySystem.Instance.CurrentProfile) < Data.MinDifficulty)
            {
                // The profile's position in the bundle list serves as its difficulty rank. With
                // MinDifficulty 2, profiles at index 0 and 1 skip the affliction, and so does a
                // current profile missing from the list (IndexOf gives -1).
                return;
            }

            // The difficulty property works as an on/off switch, with values under 0.5 counting as
            // off.
            if (DifficultySystem.Instance.GetDifficultyProperty(Data.DifficultyToggle) < 0.5)
            {
                return;
            }

            //Reduced
            if (Data.UseEquipmentImmunity)
            {
                var equipment = survivorHealthIstance.GetComponent<SurvivorEquipment>();

                // Chances of all equipped items found in the immunity list add up for a single
                // roll. For example, 0.25 + 0.5 blocks enabling 75% of the time, and a sum of 1 or
                // more blocks it every time.
                float sum = 0.0f;
                foreach (var slot in equipment.EquipmentSlots)
                {
                    if (slot.ItemInstance != null)
                    {
                        var immunityEntry = Data.EquipmentImmunityList.Find(x => x.equipmentItemReference == slot.ItemInstance.Reference);
                        if (immunityEntry != null)
                        {
                            sum += immunityEntry.immunityChance;
                        }
                    }
                }
                if (UnityEngine.Random.Range(0.0f, 1.0f) < sum)
                {
                    return;
                }
            }

            //Setup stat modifiers if needed
            if (Data.Kind != Affliction.afflictionType.risk)
            {
                if (Data.StatModifiers != null && Data.StatModifiers.Count > 0)
                {
                    // Looks up a bundle with the same id left by an earlier enable, so re-enabling
                    // does not add a second bundle to the survivor's list.
                    ModifiersInstance = SurvivorHealth.RuntimeStatModifiers.Find(x => x.BundleId == Data.Id + "_modifiersBundle_" + InstanceId.ToString());

                    if (ModifiersInstance == null)
                    {
                        ModifiersInstance = ScriptableObject.CreateInstance<StatModifierBundle>();
                        ModifiersInstance.BundleId = Data.Id + "_modifiersBundle_" + InstanceId.ToString();
                        ModifiersInstance.name = Data.Id + "_modifiersBundle_" + InstanceId.ToString();
                        SurvivorHealth.RuntimeStatModifiers.Add(ModifiersInstance);
                    }
                    // Emptied before refilling so repeated enables don't stack copies of the
                    // modifiers.
                    ModifiersInstance.BundleContents.Clear();

                    //Copy assigned modifiers and reference the new instance.
                    for (int i = 0; i < Data.StatModifiers.Count; i++)
                    {
                        var modifier = Data.StatModifiers[i];
                        // The bundle receives new StatModifier objects built from each entry, not
                        // the Data entries themselves.
                        var newModifier = ScriptableObject.CreateInstance<StatModifier>();
                        newModifier.SetupFrom(modifier);
                        newModifier.Reset();
                        // The list index is appended to the target id, so stat "energy" at index 2
                        // becomes "energy_2". SetupStatModifiers builds the same key to address
                        // it, which keeps two entries on one stat apart.
                        newModifier.TargetStatId = newModifier.TargetStatReference.Id + "_" + i;
                        ModifiersInstance.BundleContents.Add(newModifier);
                    }

                    // Applies the passive entries once at their full configured values.
                    SetupStatModifiers();
                }
            }

            //Setup
            Active = true;
            // AfflictionReinitialize does nothing while inactive, so Active has to be set first.
            AfflictionReinitialize();

            if (Data.ActionOnEnable != null)
            {
                SurvivorHealth.TriggerHealthAction(Data.ActionOnEnable);
            }

        }

        /// <summary>
        /// Empties the bundle but leaves it in the survivor's list, so the next enable finds it by
        /// id and refills it.
        /// </summary>
        public void AfflictionDisable()
        {
            if (Data == null)
            {
                Debug.LogError("Trying to stop affliction with invalid data.");
                return;
            }
            //Clear stat modifiers if needed
            if (Data.Kind != Affliction.afflictionType.risk && ModifiersInstance != null)
            {
                ModifiersInstance.BundleContents.Clear();
            }

            //Setup
            Active = false;
        }

        /// <summary>
        /// Sets risk to the configured start value, zeroes treatment and minutes, then notifies
        /// survivor health. Calls while inactive do nothing.
        /// </summary>
        public void AfflictionReinitialize()
        {
            if (Data == null)
            {
                Debug.LogError("Trying to reset affliction with invalid data.");
                return;
            }

            if (!Active)
            {
                return;
            }

            RiskProgress = Data.RiskLevelStart;
            TreatmentProgress = 0;
            PassedMinutes = 0;

            SurvivorHealth.OnAfflictionEnabled(Data);
        }

        /// <summary>
        /// Only the first itemSimple entry whose item id matches counts. It raises treatment and
        /// lowers risk by the same PercentToTreat. The status check runs even when nothing matched.
        /// </summary>
        public void TreatmentApplyItem(string itemId)
        {
            for (int i = 0; i < Data.Treatment.Count; i++)
            {
                if (Data.Treatment[i].TreatmentKind == AfflictionTreatment.TreatmentType.itemSimple &&
                    Data.Treatment[i].TreatmentSimpleItemNeeded.ItemReference.Id == itemId)
                {
                    TreatmentProgress += Data.Treatment[i].PercentToTreat;
                    RiskProgress -= Data.Treatment[i].PercentToTreat;

                    SurvivorHealth.TreatmentLog(Data.Treatment[i].TreatmentId);
                    break;
                }
            }
            CheckTreatmentStatus();
        }
        /// <summary>
        /// Works like item treatment, but matches timed entries by their time kind.
        /// </summary>
        public void TreatmentApplyTime(AfflictionTreatment.TreatmentTimeType timeKind)
        {
            for (int i = 0; i < Data.Treatment.Count; i++)
            {
                if (Data.Treatment[i].TreatmentKind == AfflictionTreatment.TreatmentType.timed &&
                    Data.Treatment[i].TreatmentTimedType == timeKind)
                {
                    TreatmentProgress += Data.Treatment[i].PercentToTreat;
                    RiskProgress -= Data.Treatment[i].PercentToTreat;

                    SurvivorHealth.TreatmentLog(Data.Treatment[i].TreatmentId);
                    break;
                }
            }
            CheckTreatmentStatus();
        }
        /// <summary>
        /// Works like item treatment, but matches toggled entries by treatment id.
        /// </summary>
        public void TreatmentApplyToggle(string treatmentId)
        {
            for (int i = 0; i < Data.Treatment.Count; i++)
            {
                if (Data.Treatment[i].TreatmentKind == AfflictionTreatment.TreatmentType.toggled &&
                Data.Treatment[i].TreatmentId == treatmentId)
                {
                    TreatmentProgress += Data.Treatment[i].PercentToTreat;
                    RiskProgress -= Data.Treatment[i].PercentToTreat;

                    SurvivorHealth.TreatmentLog(Data.Treatment[i].TreatmentId);
                    break;
                }
            }
            CheckTreatmentStatus();
        }


        /// <summary>
        /// Clamping happens before the checks, so overshoots still cure: treatment 0.7 plus 0.4
        /// becomes 1 and cures a non-risk kind. The risk kind is cured only when risk reaches 0.
        /// </summary>
        void CheckTreatmentStatus()
        {
            TreatmentProgress = Mathf.Clamp01(TreatmentProgress);
            RiskProgress = Mathf.Clamp01(RiskProgress);

            //Progress toward cure
            if (TreatmentProgress >= 1.0f && Data.Kind != Affliction.afflictionType.risk)
            {
                AfflictionTreated();
            }

            //Progress towards improvement
            if (RiskProgress <= 0.0f && Data.Kind == Affliction.afflictionType.risk)
            {
                AfflictionTreated();
            }
        }

        /// <summary>
        /// Disables through SurvivorHealth by id. Escalation passes notify false, so the switch to
        /// the final affliction is not reported as a cure. ActionOnTreated runs only for non-risk
        /// kinds.
        /// </summary>
        void AfflictionTreated(bool notify = true)
        {
            //Disable affliction
            SurvivorHealth.AfflictionDisable(Data.Id);

            //Notify health manager
            if (notify)
            {
                SurvivorHealth.OnAfflictionCured(Data);
            }

            //health action 
            if (Data.Kind != Affliction.afflictionType.risk)
            {
                if (Data.ActionOnTreated != null)
                {
                    SurvivorHealth.TriggerHealthAction(Data.ActionOnTreated);
                }
            }
        }

        /// <summary>
        /// Applies each passive entry at full value under the same index-based key built when the
        /// bundle was filled.
        /// </summary>
        void SetupStatModifiers()
        {
            if (Data.Kind == Affliction.afflictionType.risk || ModifiersInstance == null)
            {
                return;
            }

            for (int i = 0; i < Data.StatModifiers.Count; i++)
            {
                var entry = Data.StatModifiers[i];
                if (entry.behaviourType == StatModifier.modifierBehaviourType.Passive)
                {
                    var name = entry.TargetStatReference.Id + "_" + i;

                    ModifiersInstance.AddMaxCap(name, entry.AddMaxCap);
                    ModifiersInstance.AddMinCap(name, entry.AddMinCap);
                    ModifiersInstance.AddGain(name, entry.AddGain);
                    ModifiersInstance.SetGainMultiplier(name, entry.AddGainMultiplier);
                    ModifiersInstance.SetLossMultiplier(name, entry.AddLossMultiplier);
                }
            }
        }
        /// <summary>
        /// Called every minute once per update type. Cap and multiplier additions are divided so
        /// that they add up to the full amount over the period: with divider 60, an hourly entry
        /// adds 1/60 each minute and reaches its full value after 60 minutes. Gain is replaced, not
        /// added.
        /// </summary>
        void SetupStatModifiers(StatModifier.modifierUpdateType updateEvent, float divider)
        {
            if (Data.Kind == Affliction.afflictionType.risk || ModifiersInstance == null)
            {
                return;
            }

            //Because each time stat will update at a different interval, depending on it lets update only custom
            for (int i = 0; i < Data.StatModifiers.Count; i++)
            {
                var entry = Data.StatModifiers[i];
                if (entry.UpdateType == updateEvent)
                {
                    if (entry.behaviourType == StatModifier.modifierBehaviourType.Passive)
                    {
                        // Gain scale factor: onMinute multiplies by 60, onHour keeps 1, onDay
                        // divides by 24. An AddGain of 0.1 becomes 6, 0.1 and about 0.0042
                        // respectively.
                        float update = 1.0f;
                        if (entry.UpdateType == StatModifier.modifierUpdateType.onMinute)
                        {
                            update *= 60;
                        }
                        else if (entry.UpdateType == StatModifier.modifierUpdateType.onDay)
                        {
                            update /= 24;
                        }

                        var name = entry.TargetStatReference.Id + "_" + i;
                        ModifiersInstance.SetGain(name, entry.AddGain * update);
                        ModifiersInstance.AddMaxCap(name, entry.AddMaxCap / divider);
                        ModifiersInstance.AddMinCap(name, entry.AddMinCap / divider);
                        ModifiersInstance.AddGainMultiplier(name, entry.AddGainMultiplier / divider);
                        ModifiersInstance.AddLossMultiplier(name, entry.AddLossMultiplier / divider);
                    }
                }
            }
        }
        /// <summary>
        /// Acts only on an active risk affliction. With equipment immunity, the increase is scaled
        /// by one minus the summed chances: a sum of 0.3 turns 0.2 into 0.14.
        /// </summary>
        public void IncreaseRisk(float value)
        {
            if (Data == null)
            {
                Debug.LogError("Trying to increase risk with invalid data.");
                return;
            }
            if (Data.Kind != Affliction.afflictionType.risk)
            {
                return;
            }

            if (!Active)
            {
                return;
            }

            //Reduced
            if (Data.UseEquipmentImmunity)
            {
                var equipment = SurvivorHealth.GetComponent<SurvivorEquipment>();

                float sum = 0.0f;
                foreach (var slot in equipment.EquipmentSlots)
                {
                    if (slot.ItemInstance != null)
                    {
                        var immunityEntry = Data.EquipmentImmunityList.Find(x => x.equipmentItemReference == slot.ItemInstance.Reference);
                        if (immunityEntry != null)
                        {
                            sum += immunityEntry.immunityChance;
                        }
                    }
                }
                value *= (1 - sum);
            }

            RiskProgress += value;

            // Checked before clamping, so any total at or below zero ends the affliction as cured.
            if (RiskProgress <= 0.0f)
            {
                //Interpret as healed.
                AfflictionTreated();
                return;
            }


            RiskProgress = Mathf.Clamp01(RiskProgress);

            //Max Percent mode
            if (Data.RiskEnforceKind == Affliction.RiskEnforceType.onlyMax)
            {
                // In onlyMax mode, escalation needs RiskEnforceAtMax and a clamped risk of 1. The
                // final affliction is enabled first, then this one is disabled without a cure
                // notice.
                if (Data.RiskEnforceAtMax)
                {
                    if (RiskProgress >= 1.0f)
                    {
                        SurvivorHealth.AfflictionEnable(Data.FinalAffliction.Id);
                        AfflictionTreated(false);
                    }
                }
            }
            //Percent threshold mode
            if (Data.RiskEnforceKind == Affliction.RiskEnforceType.percentTreshold)
            {
                // Threshold mode escalates as soon as risk reaches RiskEnforcePercent; with 0.8, a
                // risk of 0.85 switches to the final affliction.
                if (RiskProgress >= Data.RiskEnforcePercent)
                {
                    SurvivorHealth.AfflictionEnable(Data.FinalAffliction.Id);
                    AfflictionTreated(false);
                }
            }
        }

        /// <summary>
        /// Drives all time-based behaviour. The hour and day callbacks only repeat the active
        /// check.
        /// </summary>
        public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            if (!Active)
            {
                return;
            }

            PassedMinutes += 1;

            if (Data.Kind != Affliction.afflictionType.risk)
            {
                // Every update type is refreshed each minute with its own divider: 1 for minute,
                // 60 for hour, 1440 for day entries.
                SetupStatModifiers(StatModifier.modifierUpdateType.onMinute, 1.0f);
                SetupStatModifiers(StatModifier.modifierUpdateType.onHour, 60.0f);
                SetupStatModifiers(StatModifier.modifierUpdateType.onDay, 1440.0f);

                //Update interval active behaviour
                if (Data.Kind == Affliction.afflictionType.afflictionActive)
                {
                    //onHour activations
                    if (PassedMinutes % 60 == 0 && PassedHours % Data.ActiveActionUpdateIntervalValue == 0 && Data.ActiveActionsInterval == Affliction.UpdateInterval.hour)
                    {
                        // The hourly action fires on whole hours whose count is a multiple of the
                        // interval. With interval 3 it fires at minutes 180, 360 and so on. The
                        // minute counter is incremented first, so minute 0 never fires.
                        if (Data.ActionOnUpdate)
                        {
                            SurvivorHealth.TriggerHealthAction(Data.ActionOnUpdate);
                        }
                    }

                    //on minute activations
                    if (PassedMinutes % Data.ActiveActionUpdateIntervalValue == 0 && Data.ActiveActionsInterval == Affliction.UpdateInterval.minute)
                    {
                        // The minute mode fires every interval minutes: an interval of 15 fires at
                        // 15, 30, 45 and so on.
                        if (Data.ActionOnUpdate)
                        {
                            SurvivorHealth.TriggerHealthAction(Data.ActionOnUpdate);
                        }
                    }
                }

                // Non-risk kinds end here, so the risk branch below only runs for the risk kind.
                return;
            }
            if (Data.Kind == Affliction.afflictionType.risk)
            {
                // Splits the hourly rate across minutes: 0.06 per hour adds 0.001 each minute.
                RiskProgress += Data.RiskLevelIncreaseHourly / 60;
                RiskProgress = Mathf.Clamp01(RiskProgress);

                if (Data.RiskEnforceKind == Affliction.RiskEnforceType.onlyMax)
                {
                    // After RiskEnforceHours, a single roll decides: it escalates with probability
                    // equal to the current risk, otherwise the affliction ends as cured. With risk
                    // 0.3, escalation happens 30% of the time.
                    if (PassedHours >= Data.RiskEnforceHours)
                    {
                        if (UnityEngine.Random.Range(0.0f, 1.0f) <= RiskProgress)
                        {
                            SurvivorHealth.AfflictionEnable(Data.FinalAffliction.Id);
                            AfflictionTreated(false);
                        }
                        else
                        {
                            AfflictionTreated();
                        }
                    }
                }
                else if (Data.RiskEnforceKind == Affliction.RiskEnforceType.percentTreshold)
                {
                    // This mode escalates only at full risk, here on the timed path. Otherwise the
                    // affliction ends as cured once RiskEnforcePercentTimeout hours have passed.
                    if (RiskProgress >= 1.0f)
                    {
                        SurvivorHealth.AfflictionEnable(Data.FinalAffliction.Id);
                        AfflictionTreated(false);
                    }
                    else if (PassedHours >= Data.RiskEnforcePercentTimeout)
                    {
                        AfflictionTreated();
                    }
                }
            }
        }

        /// <summary>
        /// Only the active check; hourly effects are handled in the minute callback.
        /// </summary>
        public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {
            if (!Active)
            {
                return;
            }
        }

        /// <summary>
        /// Only the active check; daily effects are handled in the minute callback.
        /// </summary>
        public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {
            if (!Active)
            {
                return;
            }
        }
    }
}
