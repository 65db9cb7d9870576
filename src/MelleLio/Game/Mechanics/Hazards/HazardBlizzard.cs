/*
 * Raises the hazard chance when, across the logged days, the survivor has spent a large enough
 * share of minutes with every listed stat above a threshold. Each minute tick adds one to the
 * current day's entry if all stats qualify. It then sums all entries and compares the sum with the
 * full minute span of DaysToLog days.
 */
using System.Collections.Generic;
using System.Linq;
using MelleLio.Game.Survivor.Health;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Hazards
{
    [System.Serializable]
    [FoldoutGroup("Hazard Blizzard")]
    public sealed class HazardBlizzard : HazardBase
    {
        [Space]
        [SerializeField]
        [ShowIf("enabled", true)]
        private List<Stat> blizzardHazardTargetStat;
        
        [SerializeField]
        [Range(0f, 1f)]
        [ShowIf("enabled", true)]
        private float blizzardHazardTargetStatTreshold = 0.75F;
        
        public List<Stat> BlizzardHazardTargetStat => blizzardHazardTargetStat;
        public float BlizzardHazardTargetStatTreshold => blizzardHazardTargetStatTreshold;
        public SurvivorHealth SurvivorHealthInstance { get; private set; }

        internal override void Initialize()
        {
            base.Initialize();
            
            if (SurvivorHealthInstance == null)
                SurvivorHealthInstance = GameObject.FindObjectOfType<SurvivorHealth>();
        }

        internal override void HandleHazardMinutes()
        {
            base.HandleHazardMinutes();

            if (this.ActualDaysLogged == null)
                return;

            // All returns true on an empty stat list, so in that case every minute counts.
            if (BlizzardHazardTargetStat.All(x =>
                SurvivorHealthInstance.StatGetValue(x.Id) > BlizzardHazardTargetStatTreshold))
            {
                this.ActualDaysLogged[this.ActualDaysLogged.Count - 1] += 1;
                //1 day = 24 hours = 24*60 minutes
            }
            
            int daysFulfilled = 0;
            foreach (var entry in ActualDaysLogged)
            {
                daysFulfilled += entry;
            }

            // With DaysToLog 7 the span is 7*24*60 = 10080 minutes, and at threshold 0.8 the
            // chance switches once 8064 qualifying minutes are logged.
            if (daysFulfilled / ((float) this.DaysToLog * 24 * 60) >= DaysToLogFulfilledTreshold)
            {
                this.ActualChance = this.ChanceFulfilled;
            }
            else
            {
                this.ActualChance = this.ChanceDefault;
            }
        }
    }
}
