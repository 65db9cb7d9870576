/*
 * Each game minute, adds one to the newest day entry while the survivor's chosen stat is above a
 * threshold. It then turns the logged total into a share of the whole logging window. That share
 * switches the hazard's chance between its fulfilled and default values.
 */
using Sirenix.OdinInspector;
using UnityEngine;

using MelleLio.Game.Survivor.Health;

namespace MelleLio.Game.Mechanics.Hazards
{
    [System.Serializable]
    [FoldoutGroup("Hazard Meat Stealing")]
    public sealed class HazardMeatStealing : HazardBase
    {
        [ShowIf("enabled")]
        [Space]
        [SerializeField] private Stat targetStat = default;
        [ShowIf("enabled")]
        [SerializeField, Range(0, 1)] private float targetStatTreshold = 0.75f;

        // References
        public SurvivorHealth SurvivorHealthInstance { get; private set; }

        // Properties
        public Stat TargetStat => targetStat;
        public float TargetStatTreshold => targetStatTreshold;

        internal override void Initialize()
        {
            base.Initialize();

            if (SurvivorHealthInstance == null)
            {
                // Looked up once and reused. HandleHazardMinutes reads it every minute, so it must
                // be found before the first minute tick.
                SurvivorHealthInstance = Object.FindObjectOfType<SurvivorHealth>();
            }
        }

        // Hazard implementation
        internal override void HandleHazardMinutes()
        {
            base.HandleHazardMinutes();
            if (ActualDaysLogged == null) return;

            if (SurvivorHealthInstance.StatGetValue(TargetStat.Id) > TargetStatTreshold)
            {
                // Counts one minute in the last log entry, so the list must not be empty here.
                ActualDaysLogged[ActualDaysLogged.Count - 1] += 1;
            }

            // Sum all values,
            int actualDaysLoggedSum = 0;
            foreach (var item in ActualDaysLogged)
            {
                actualDaysLoggedSum += item;
            }
            // Despite its name, this holds a fraction: the total counted minutes over DaysToLog
            // days of 1440 minutes each. For example, 1440 counted minutes with DaysToLog of 2
            // gives 0.5.
            float minutesPassed = (float)(((float)(actualDaysLoggedSum) / (float)DaysToLog) / (24 * 60));



            // Evaluate if
            if (minutesPassed >= DaysToLogFulfilledTreshold)
            {
                ActualChance = ChanceFulfilled;
            }
            else
            {
                ActualChance = ChanceDefault; // = reset
            }
        }
    }
}
