/*
 * Raises the hazard chance after the current weather has matched a target profile for more than
 * blizzardMinutesTreshold minutes in a row. The run length lives in the last entry of the base day
 * list. Matching minutes increment it, other weather resets the list to one zero entry, and a base
 * HandleHazardDays call starts a new zero entry.
 */
using MelleLio.Engine.Environment;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Hazards
{
    [System.Serializable]
    [FoldoutGroup("Hazard Broken Window")]
    public sealed class HazardBrokenWindow : HazardBase
    {
        [SerializeField]
        [ShowIf("enabled", true)]
        private float blizzardMinutesTreshold;
        [SerializeField]
        [ShowIf("enabled", true)]
        private EnvironmentWeatherConditionProfile targetCondition;
        
        private EnvironmentModuleWeather EnviWeatherControllerInstance { get; set; }

        internal override void Initialize()
        {
            if (!Enabled)
            {
                return;
            }
            
            base.Initialize();
            
            this.EnviWeatherControllerInstance = GameObject.FindObjectOfType<EnvironmentModuleWeather>();
        }

        internal override void HandleHazardMinutes()
        {
            // This check is needed here because the base early return only leaves the base method;
            // without it a disabled hazard would index the null list.
            if (!Enabled)
            {
                return;
            }
            
            base.HandleHazardMinutes();

            //Check conditions for current day
            if (this.EnviWeatherControllerInstance.CurrentWeatherCondition == this.targetCondition)
            {
                this.ActualDaysLogged[this.ActualDaysLogged.Count - 1] += 1;
                // With a threshold of 30, minutes 1 to 30 keep ChanceDefault and the 31st switches
                // to ChanceFulfilled.
                if (this.ActualDaysLogged[this.ActualDaysLogged.Count - 1] > blizzardMinutesTreshold)
                {
                    this.ActualChance = this.ChanceFulfilled;
                }
                else
                {
                    this.ActualChance = this.ChanceDefault;
                }
            }
            else
            {
                this.ActualDaysLogged.Clear();
                this.ActualDaysLogged.Add(0);
                this.ActualChance = this.ChanceDefault;
            }
        }
    }
}
