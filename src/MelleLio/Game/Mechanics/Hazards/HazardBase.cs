/*
 * Holds the shared state of a hazard: chances set in the inspector and a rolling list of per-day
 * counters whose last entry is the current day. Initialize creates the list with one zero entry
 * and must run first. Minute ticks let subclasses raise counters and pick ActualChance, day ticks
 * append a new entry, and HazardReset returns to the initial state. A disabled hazard skips every
 * method, which leaves the list null.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Hazards
{
    [System.Serializable]
    [HideLabel]
    [InlineProperty]
    public class HazardBase
    {
        [SerializeField] private bool enabled = true;
        /// <summary>
        /// This is the maximum number of day entries kept; HandleHazardDays drops the oldest entry
        /// beyond it.
        /// </summary>
        [SerializeField]
        [ShowIf("enabled", true)]
        private int daysToLog = 7;
        [SerializeField]
        [ShowIf("enabled", true)]
        [Range(0f, 1f)]
        private float daysToLogFulfilledTreshold = 0.8f;
        
        [Space]
        [SerializeField]
        [ShowIf("enabled", true)]
        [Range(0f, 1f)]
        private float chanceDefault = 0.1F;
        
        [SerializeField]
        [ShowIf("enabled", true)]
        [Range(0f, 1f)]
        private float chanceFulfilled = 0.5F;
        
        public bool Enabled => enabled;
        public int DaysToLog => daysToLog;
        public float DaysToLogFulfilledTreshold => daysToLogFulfilledTreshold;
        public float ChanceDefault => chanceDefault;
        public float ChanceFulfilled => chanceFulfilled;

        /// <summary>
        /// Each entry counts the minutes on which a subclass's condition held on that day, and the
        /// last entry is today.
        /// </summary>
        public List<int> ActualDaysLogged { get; protected set; }
        public float ActualChance { get; protected set; }

        internal virtual void Initialize()
        {
            if (!Enabled)
            {
                return;
            }
            this.ActualChance = this.ChanceDefault;
            this.ActualDaysLogged = new List<int>();
            this.ActualDaysLogged.Add(0);
        }

        internal virtual void HandleHazardMinutes()
        {
            if (!Enabled)
            {
                return;
            }
        }

        /// <summary>
        /// With daysToLog 7 the list holds at most 7 entries: the call that would make it 8 removes
        /// index 0, the oldest day.
        /// </summary>
        internal virtual void HandleHazardDays()
        {
            if (!Enabled)
            {
                return;
            }

            this.ActualDaysLogged.Add(0);
            if (ActualDaysLogged.Count > DaysToLog)
            {
                this.ActualDaysLogged.RemoveAt(0);
            }
        }

        /// <summary>
        /// This restores the same state Initialize builds, but it reuses the existing list
        /// instance.
        /// </summary>
        public virtual void HazardReset()
        {
            if (!Enabled)
            {
                return;
            }
            this.ActualChance = this.ChanceDefault;
            this.ActualDaysLogged.Clear();
            this.ActualDaysLogged.Add(0);
        }
    }
}
