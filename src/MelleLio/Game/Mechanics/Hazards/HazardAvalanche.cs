/*
 * Raises the hazard chance once the current weather has matched a target weather profile for an
 * unbroken run of minutes. HandleHazardMinutes counts those minutes in the last entry of the base
 * day list, and any other weather resets the list to a single zero. A base HandleHazardDays call
 * also appends a fresh zero entry, so the count restarts at each day boundary.
 */
using MelleLio.Engine.Environment;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Hazards
{
    [System.Serializable]
    [FoldoutGroup("Hazard Avalanche")]
    public sealed class HazardAvalanche : HazardBase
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
            base.Initialize();
            
            EnviWeatherControllerInstance = GameObject.FindObjectOfType<EnvironmentModuleWeather>();
        }

        internal override void HandleHazardMinutes()
        {
            base.HandleHazardMinutes();
            // ActualDaysLogged is created only by an enabled Initialize, so a disabled or
            // uninitialised hazard stops here.
            if (ActualDaysLogged == null) return;

            //Check conditions for current day
            if (EnviWeatherControllerInstance.CurrentWeatherCondition == this.targetCondition)
            {
                this.ActualDaysLogged[this.ActualDaysLogged.Count - 1] += 1;
                // With blizzardMinutesTreshold 30, the 31st matching minute makes the count 31 >
                // 30 and switches to ChanceFulfilled.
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
