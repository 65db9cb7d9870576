/*
 * Watches a session stat that counts hunted animals. Initialize records its value as a baseline.
 * Each game minute, any rise above the last seen value is added to the newest day entry. A log
 * total above HuntedAnimalsTreshold then selects the fulfilled chance, and any other total selects
 * the default.
 */
using Sirenix.OdinInspector;
using UnityEngine;

using MelleLio.Engine;

namespace MelleLio.Game.Mechanics.Hazards
{
    [System.Serializable]
    [FoldoutGroup("Hazard Unlucky Hunter")]
    public sealed class HazardUnluckyHunter : HazardBase
    {
        [ShowIf("enabled")]
        [Space]
        [SerializeField] private string huntedAnimalsTrackingStatId;
        [ShowIf("enabled")]
        [SerializeField] private int huntedAnimalsTreshold;

        // Properties
        public string SessionTrackingHuntedAnimals => huntedAnimalsTrackingStatId;
        public int HuntedAnimalsTreshold => huntedAnimalsTreshold;

        private int LastValue { get; set; }

        internal override void Initialize()
        {
            base.Initialize();
            LastValue = SessionManager.Instance.StatsGetValue(SessionTrackingHuntedAnimals);
        }

        // Hazard implementation
        internal override void HandleHazardMinutes()
        {
            base.HandleHazardMinutes();

            if (ActualDaysLogged == null)
            {
                return;
            }

            int currentStatValue = SessionManager.Instance.StatsGetValue(SessionTrackingHuntedAnimals);
            // Only increases count. If the stat falls, LastValue stays higher, so new hunts add
            // nothing until the stat passes it again. For example, with a baseline of 3 and a
            // current value of 5, 2 is added and the baseline becomes 5.
            if (currentStatValue > LastValue)
            {
                ActualDaysLogged[ActualDaysLogged.Count - 1] += currentStatValue - LastValue;
                LastValue = currentStatValue;
            }

            // Sum all values,
            int actualDaysLoggedSum = 0;
            foreach (var item in ActualDaysLogged)
            {
                actualDaysLoggedSum += item;
            }

            // Evaluate if
            if (actualDaysLoggedSum > HuntedAnimalsTreshold)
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
