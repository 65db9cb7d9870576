/*
 * Asset describing one weather condition: its name and description, an optional forced next
 * condition, an optional cooldown, a temperature offset, snow rates, a wind profile, an Enviro
 * preset, a wellbeing effect and a survey visibility multiplier. EnvironmentModuleWind.Tick adopts
 * WindProfile in place of its default whenever it is non-null. SurveyVisibilityMultiplier alone
 * has a setter. Writing it changes this shared asset for every holder of the reference, and in the
 * editor the change persists after play mode.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Environment
{
    // Holds the weather condition settings
    [System.Serializable()]
    [HideMonoScript]
    [CreateAssetMenu(fileName = "EnviWeatherConditionPreset.asset", menuName = "Weather/Condition Preset", order = 1)]
    public class EnvironmentWeatherConditionProfile : ScriptableObject
    {
        // ---
        // General Settings
        // ---

        [Title("Description Settings")]
        [SerializeField] private string weatherConditionName;
        [SerializeField] private string weatherConditionDescription;

        // ---
        // Overrides
        // ---

        [Title("Overrides Settings")]
        [SerializeField] private bool nextConditionOverride;
        /// <summary>
        /// Forced successor, shown in the inspector only when nextConditionOverride is set.
        /// </summary>
        [SerializeField, Indent(2), ShowIf("nextConditionOverride", true)] 
        private EnvironmentWeatherConditionProfile nextCondition;

        // ---
        // Cooldown
        // ---

        [Title("Cooldown Setting")]
        [SerializeField] private bool useCooldown;
        /// <summary>
        /// Cooldown length, shown only when useCooldown is set. Its unit depends on the consumer.
        /// </summary>
        [SerializeField, ShowIf("useCooldown", true)] 
        private int cooldownDuration;

        // ---
        // Temperature
        // ---

        [Title("Temperature Setting")]
        [SerializeField] private float temperatureOffset;

        // ---
        // Snow Settings
        // ---

        [Title("Snow Setting")]
        [SerializeField] private float snowGatheringSpeed;
        /// <summary>
        /// The name states a per-minute rate. Gathering speed above carries no unit here.
        /// </summary>
        [SerializeField] private float snowWetnessPerMinute;

        // ---
        // Wind Settings
        // ---

        [Title("Wind Settings")]
        [SerializeField, InlineEditor] private EnvironmentWindProfile windProfile;

        // ---
        // Enviro Settings
        // ---

        [Title("Enviro Settings")]
        [SerializeField, InlineEditor] private EnviroWeatherPreset enviroWeatherPreset;

        // ---
        // Wellbeing Settings
        // ---

        [Title("Wellbeing Effects")]
        [SerializeField] private Game.Survivor.Health.WellbeingAction onConditionWellbeingEffect;

        // ---
        // Surveying Settings
        // ---

        [Title("Surveying Settings")]
        [SerializeField, Range(0, 3)] private float surveyVisibilityMultiplier = 1f;

        // ---
        // Custom Functions
        // ---

        //? [NEW] Condiiton Name
        public string WeatherConditionName {get => weatherConditionName;}
        public string WeatherConditionDescription {get => weatherConditionDescription;}

        //*-----

        public bool NextConditionOverride {get => nextConditionOverride;}
        public EnvironmentWeatherConditionProfile NextCondition {get => nextCondition;}

        //*-----

        public bool UseCooldown {get => useCooldown;}
        public int CooldownDuration {get => cooldownDuration;}

        //*-----

        public float TemperatureOffset {get => temperatureOffset;}

        //*-----

        public float SnowGatheringSpeed {get => snowGatheringSpeed;}
        public float SnowWetnessPerMinute {get => snowWetnessPerMinute;}

        //*-----

        public EnvironmentWindProfile WindProfile {get => windProfile;}

        //*-----

        public EnviroWeatherPreset EnviroWeatherPreset {get => enviroWeatherPreset;}

        //*-----

        public float SurveyVisibilityMultiplier {get => surveyVisibilityMultiplier; set => surveyVisibilityMultiplier = value;}

        //*-----
        
        public Game.Survivor.Health.WellbeingAction OnConditionWellbeingEffect {get => onConditionWellbeingEffect;}
    }
}
