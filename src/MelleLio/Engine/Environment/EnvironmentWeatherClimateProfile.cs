/*
 * Asset describing a climate: its name and description, a selection chance scaled by difficulty,
 * an optional minimum duration, an optional successor climate, a temperature offset and the list
 * of weather condition descriptors it can produce. Fields are exposed through read-only
 * properties. DrawTitle and OnListGUI are inspector drawing hooks.
 */
using System;
using System.Collections.Generic;
using MelleLio.Game.Difficulty;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Environment
{
    // Holds the weather settings
    [System.Serializable()]
    [HideMonoScript]
    [CreateAssetMenu(fileName = "EnviWeatherClimatePreset.asset", menuName = "Weather/Climate Preset", order = 1)]
    public class EnvironmentWeatherClimateProfile : ScriptableObject 
    {
        // ---
        // General Settings
        // ---

        [OnInspectorGUI("DrawTitle", false)]
        [SerializeField] 
        private string weatherClimateName;
        
        [SerializeField] private string weatherClimateDescription;
        /// <summary>
        /// A base chance in [0, 1]. The property multiplies it by a difficulty value at read time.
        /// </summary>
        [SerializeField, Range(0f, 1f)] private float weatherClimateChance = 1f;

        // ---
        // Duration Settings
        // ---

        [Title("Duration Settings")]
        [SerializeField] private bool durationOverride = false;
        /// <summary>
        /// Shown in the inspector only when durationOverride is set. It defaults to 0.
        /// </summary>
        [SerializeField, Indent(2), ShowIf("durationOverride", true)] 
        private int durationMinimum = 0;

        // ---
        // Progression Settings
        // ---

        [SerializeField] private bool futureClimateOverride = false;
        /// <summary>
        /// Successor climate, shown only when futureClimateOverride is set. It defaults to null.
        /// </summary>
        [SerializeField, Indent(2), ShowIf("futureClimateOverride", true)] private EnvironmentWeatherClimateProfile futureClimate = null;

        // ---
        // Temperature Settings
        // ---
        
        [Title("Temperature Settings")]
        [SerializeField] private float temperatureOffset;

        // ---
        // Condition Settings
        // ---

        [Space]
        [OnInspectorGUI("OnListGUI", true)]
        [SerializeField]
        private List<EnviWeatherConditionDescriptor> weatherConditionProfiles;

        // ---
        // Difficulty Settings
        // ---

        [Title("Difficulty Settings")]
        [SerializeField] private string difficultyPropClimateChance = null;
        
        //? [NEW] Getters / Setters
        public string WeatherClimateName {get => weatherClimateName;}
        public string WeatherClimateDescription {get => weatherClimateDescription;}
        /// <summary>
        /// Queries DifficultySystem.Instance with the stored property key on every read, so the
        /// value follows the current difficulty. A base of 0.5 with a factor of 1.2 reads 0.6, and
        /// the result is not clamped back into [0, 1].
        /// </summary>
        public float WeatherClimateChance {get => weatherClimateChance * 
            DifficultySystem.Instance.GetDifficultyProperty(difficultyPropClimateChance);}

        public bool DurationOverride {get => durationOverride;}
        public int DurationMinimum {get => durationMinimum;}

        //*-----

        public bool FutureClimateOverride {get => futureClimateOverride;}
        public EnvironmentWeatherClimateProfile FutureClimate {get => futureClimate;}

        //*-----

        public float TemperatureOffset {get => temperatureOffset;}

        //*-----

        public List<EnviWeatherConditionDescriptor> WeatherConditionProfiles {get => weatherConditionProfiles;}
    }
}
