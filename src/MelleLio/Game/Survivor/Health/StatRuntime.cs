/*
 * Holds the runtime state of one survivor stat: its current value kept between a min and max cap,
 * a per-60-minute gain, gain and loss multipliers, and which StatStateRuntime range the value
 * currently sits in. The constructor builds one state instance per configured state, resets caps
 * and values from Data, then selects the initial state. AddValue applies multipliers and clamping,
 * then re-evaluates states. Each environment minute adds CurrentValueGain/60 and forwards the tick
 * to the state instances. While DebugFrozen is set, every Add method returns without changing
 * anything.
 */
using MelleLio.Engine.Environment;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health
{
    [Serializable]
    public class StatRuntime : IEnvironmentTimeListener
    {
        #region Data
        [OdinSerialize, ShowInInspector, ReadOnly] public Stat Data { get; set; }
        /// <summary>
        /// Time.time of the most recent negative AddValue. When Data.HasGainCooldownAfterLoss is
        /// set, positive changes are ignored for 2 seconds after it.
        /// </summary>
        public float lastCooldownTime;
        public SurvivorHealth SurvivorHealthInstance { get; set; }
        [OdinSerialize, ShowInInspector, ReadOnly] public float CurrentMinCapValue { get; private set; }
        [OdinSerialize, ShowInInspector, ReadOnly] public float CurrentMaxCapValue { get; private set; }
        [OdinSerialize, ShowInInspector, ReadOnly] public float CurrentValue { get; private set; }
        [OdinSerialize, ShowInInspector, ReadOnly] public float CurrentValueGain { get; private set; }
        [OdinSerialize, ShowInInspector, ReadOnly] public float CurrentValueGainMultiplier { get; private set; }
        [OdinSerialize, ShowInInspector, ReadOnly] public float CurrentValueLossMultiplier { get; private set; }
        [OdinSerialize, ShowInInspector, ReadOnly] public StatStateRuntime CurrentState { get; private set; }
        [OdinSerialize, ShowInInspector, ReadOnly] public List<StatStateRuntime> StatStateInstances { get; set; }

        public bool DebugFrozen { get; set; }
        #endregion

        // Constructor
        public StatRuntime(Stat data, SurvivorHealth survivorHealthInstance)
        {
            this.Data = data;
            this.SurvivorHealthInstance = survivorHealthInstance;

            if (StatStateInstances == null)
                StatStateInstances = new List<StatStateRuntime>();

            data.States.ForEach(x => StatStateInstances.Add(new StatStateRuntime(x, survivorHealthInstance)));

            ResetModifiers();

            ResetValues();

            HandleStates();
        }

        #region Add
        /// <summary>
        /// Raising the min cap drags the max cap and the value up with it. Example: min 0, max 100,
        /// value 10, then AddMinCap(20) gives min 20 and value 20.
        /// </summary>
        public void AddMinCap(float value)
        {
            if (DebugFrozen) return;

            this.CurrentMinCapValue += value;

            if (this.CurrentMaxCapValue < this.CurrentMinCapValue)
                this.CurrentMaxCapValue = this.CurrentMinCapValue;

            if (this.CurrentValue < this.CurrentMinCapValue)
                this.CurrentValue = this.CurrentMinCapValue;
        }

        /// <summary>
        /// The max cap never drops below the min cap, and the value is pulled down to it. Example:
        /// max 100, value 90, then AddMaxCap(-30) gives max 70 and value 70.
        /// </summary>
        public void AddMaxCap(float value)
        {
            if (DebugFrozen) return;

            this.CurrentMaxCapValue += value;

            if (this.CurrentMaxCapValue < this.CurrentMinCapValue)
                this.CurrentMaxCapValue = this.CurrentMinCapValue;

            if (this.CurrentValue > this.CurrentMaxCapValue)
                this.CurrentValue = this.CurrentMaxCapValue;
        }

        public void AddValue(float value, bool skipModifiers = false)
        {
            if (DebugFrozen) return;

            // Gains are dropped outright, not delayed, during the cooldown window after a loss.
            // Losses always pass.
            if (value > 0 && Data.HasGainCooldownAfterLoss &&
                Time.time < lastCooldownTime + 2f)
                return;

            float valueMultiplierGain = 1f;
            float valueMultiplierLoss = 1f;

            // Difficulty loss multipliers for hunger and thirst are applied even when
            // skipModifiers is true.
            if (Data.Id == "hunger")
                valueMultiplierLoss *= SurvivorHealthInstance.DifficultyCachedLossHungerMultiplier;

            if (Data.Id == "thirst")
                valueMultiplierLoss *= SurvivorHealthInstance.DifficultyCachedLossThirstMultiplier;

            if (!skipModifiers)
            {
                // The stored multipliers are offsets from 1, clamped to 0..3 for gains and 0..2
                // for losses. Example: a gain multiplier of -2 gives factor 0, so the gain is
                // ignored.
                valueMultiplierGain *= Mathf.Clamp(1 + this.CurrentValueGainMultiplier, 0f, 3f);
                valueMultiplierLoss *= Mathf.Clamp(1 + this.CurrentValueLossMultiplier, 0f, 2f);
            }

            // Example: value -10, loss offset 0.5 and hunger difficulty 1.2 give 1.2 × 1.5 = 1.8,
            // so the value changes by -18 before clamping. A zero value changes nothing.
            this.CurrentValue += value * (value > 0 ? valueMultiplierGain : valueMultiplierLoss);

            this.CurrentValue = Mathf.Clamp(this.CurrentValue, CurrentMinCapValue, CurrentMaxCapValue);

            HandleStates();

            // The cooldown timestamp is set only for negative input, after the change has been
            // applied.
            if (value < 0)
            {
                lastCooldownTime = Time.time;
            }

        }

        /// <summary>
        /// Bypasses DebugFrozen, the gain cooldown and all multipliers, but still clamps to the
        /// caps and re-evaluates the states.
        /// </summary>
        public void SetValue(float value)
        {
            this.CurrentValue = value;

            this.CurrentValue = Mathf.Clamp(this.CurrentValue, CurrentMinCapValue, CurrentMaxCapValue);

            HandleStates();
        }

        public void AddGainValue(float value)
        {
            if (DebugFrozen) return;

            this.CurrentValueGain += value;
        }

        public void AddGainMultiplier(float value)
        {
            if (DebugFrozen) return;

            this.CurrentValueGainMultiplier += value;
        }

        public void AddLossMultiplier(float value)
        {
            if (DebugFrozen) return;

            this.CurrentValueLossMultiplier += value;
        }
        #endregion

        /// <summary>
        /// When MaxCapStat is set, the max cap is read from that other stat's current value instead
        /// of DefaultMaxCapValue. CurrentValue is not re-clamped here.
        /// </summary>
        public void ResetModifiers()
        {
            CurrentMinCapValue = Data.DefaultMinCapValue;
            CurrentMaxCapValue = Data.MaxCapStat ?
                SurvivorHealthInstance.StatGetValue(Data.MaxCapStat.Id) :
                Data.DefaultMaxCapValue;

            CurrentValueGain = Data.DefaultValueGain;
            CurrentValueGainMultiplier = Data.DefaultValueGainMultiplier;
            CurrentValueLossMultiplier = Data.DefaultValueLossMultiplier;

            StatStateInstances.ForEach(x => x.Reset());
        }

        public void ResetValues()
        {
            this.CurrentValue = Data.DefaultValue;
        }

        #region Time
        /// <summary>
        /// The gain is spread per minute: a gain of 6 adds 0.1 each minute. Because it goes through
        /// AddValue, a negative gain counts as a loss and restarts the gain cooldown.
        /// </summary>
        public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            AddValue(CurrentValueGain / 60);

            if (Data.States == null || Data.States.Count == 0) return;

            StatStateInstances.ForEach(x => x.OnMinutePassed(enviCoreInstance));
        }

        public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {
            if (Data.States == null || Data.States.Count == 0) return;

            StatStateInstances.ForEach(x => x.OnHourPassed(enviCoreInstance));
        }

        public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {
            if (Data.States == null || Data.States.Count == 0) return;

            StatStateInstances.ForEach(x => x.OnDayPassed(enviCoreInstance));
        }
        #endregion

        #region States
        /// <summary>
        /// Walks the states in list order as half-open ranges [min, max). The last state's max is
        /// widened by 0.01 so a value equal to its top bound still matches. Example: ranges [0,0.5)
        /// and [0.5,1] with value 1 match the second. A matching state that is not yet current is
        /// activated and becomes CurrentState. A non-matching active state is deactivated.
        /// </summary>
        private void HandleStates()
        {
            if (Data.States == null || Data.States.Count == 0) return;

            for (int i = 0; i < StatStateInstances.Count; i++)
            {
                float minRange = StatStateInstances[i].CurrentRangeMin;
                float maxRange = i == StatStateInstances.Count - 1 ? StatStateInstances[i].CurrentRangeMax + 0.01f : StatStateInstances[i].CurrentRangeMax;

                if (minRange <= CurrentValue && CurrentValue < maxRange)
                {
                    // If the matching state is already current and active, the method returns at
                    // once without re-running its activation or checking the remaining states.
                    if (StatStateInstances[i] == CurrentState && StatStateInstances[i].Active) return;

                    CurrentState = StatStateInstances[i];
                    StatStateInstances[i].OnActivate();
                }
                else if (StatStateInstances[i].Active)
                {
                    StatStateInstances[i].OnDeactivate();
                }
            }
        }
        #endregion
    }
}
