/*
 * Tracks how far the survivor walks. Each game minute it measures the distance from a stored
 * anchor position, adds whole units to the newest day entry, and compares the summed log with
 * DistanceTravelledTreshold to choose the fulfilled or default chance. Initialize must run first
 * to find the survivor and set the first anchor.
 */
using Sirenix.OdinInspector;
using UnityEngine;

using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Health;
using MelleLio.Engine;

namespace MelleLio.Game.Mechanics.Hazards
{
    [System.Serializable]
    [FoldoutGroup("Hazard Slipping")]
    public sealed class HazardSlipping : HazardBase
    {
        [ShowIf("enabled")]
        [Space]
        [SerializeField] private int distanceTravelledTreshold;

        // Properties
        public int DistanceTravelledTreshold => distanceTravelledTreshold;
        private SurvivorCore SurvivorCoreInstance { get; set; }
        Vector3 LastPosition { get; set; }

        internal override void Initialize()
        {
            base.Initialize();
            SurvivorCoreInstance = Object.FindObjectOfType<SurvivorCore>();
            LastPosition = SurvivorCoreInstance.transform.position;
        }

        // Hazard implementation
        internal override void HandleHazardMinutes()
        {
            base.HandleHazardMinutes();
            if (ActualDaysLogged == null)
            {
                return;
            }

            float distanceBetweenPoints = Vector3.Distance(LastPosition, SurvivorCoreInstance.transform.position);
            // A move under one unit leaves the anchor in place, so slow steps build up until the
            // gap reaches 1. The cast then drops the fraction: a move of 2.7 adds 2, and the 0.7
            // is lost when the anchor jumps to the new position.
            if (distanceBetweenPoints >= 1)
            {
                LastPosition = SurvivorCoreInstance.transform.position;
                ActualDaysLogged[ActualDaysLogged.Count - 1] += (int)distanceBetweenPoints;
            }

            // Sum all values,
            int actualDaysLoggedSum = 0;
            foreach (var item in ActualDaysLogged)
            {
                actualDaysLoggedSum += item;
            }

            // Evaluate if
            if (actualDaysLoggedSum > DistanceTravelledTreshold)
            {
                // The test is strictly greater, so a sum equal to the threshold keeps the default
                // chance.
                ActualChance = ChanceFulfilled;
            }
            else
            {
                ActualChance = ChanceDefault; // = reset
            }
        }
    }
}
