/*
 * Keeps one snow amount within the configured caps and writes it to global shader floats, so snow
 * seen on other materials comes only from shaders reading those values. On each minute callback it
 * first moves SnowLevel using the global temperature and the current weather condition, then
 * writes the new level to every listed property name. OnEnable takes the temperature and weather
 * modules from the same GameObject, and they must be set before the first minute callback.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections.Generic;

namespace MelleLio.Engine.Environment {
    // This module handles the snow layer that exists on top of everything else
    // There's obviously no "snow layer" in NL, it's all a illusion created by
    // manipulating the properties of other objects' shaders

    [RequireComponent(typeof(EnvironmentModuleTemperature))]
    [RequireComponent(typeof(EnvironmentModuleWeather))]
    [ExecuteAlways]
    [HideMonoScript]
    public class EnvironmentModuleSnow:MonoBehaviour, IEnvironmentTimeListener {
        /// <summary>
        /// Instance fills this by searching the scene whenever it is still null.
        /// </summary>
        public static EnvironmentModuleSnow instance;

        [SerializeField]
        [OnInspectorGUI("DrawTitle")]
        private float snowMeltingTemp;
        [SerializeField]
        private float snowMeltingSpeed = 1f;
        [SerializeField]
        private float snowGatheringSpeed = 1f;
        /// <summary>
        /// Lower and upper bound applied to SnowLevel after every update; the inspector slider
        /// keeps both between 0 and 1.
        /// </summary>
        [SerializeField]
        [MinMaxSlider(0, 1, true)]
        private Vector2 snowLevelCaps = new Vector2(0, 1);

        [TitleAttribute("Material Targets Settings")]
        [SerializeField]
        private List<string> globalMaterialPropertyTargets;

        public static EnvironmentModuleSnow Instance {
            get {
                if (instance == null) instance = FindObjectOfType<EnvironmentModuleSnow>();

                return instance;
            }
        }
        public float SnowMeltingTemp {
            get => snowMeltingTemp;
        }
        public float SnowMeltingSpeed {
            get => snowMeltingSpeed;
        }
        public float SnowGatheringSpeed {
            get => snowGatheringSpeed;
        }
        public Vector2 SnowLevelCaps {
            get => snowLevelCaps;
        }
        public List<string> GlobalMaterialPropertyTargets {
            get => globalMaterialPropertyTargets;
        }
        public float SnowLevel { get; set; } //0.0=NoSnow 1.0=MaxSnow
        public EnvironmentModuleTemperature EnviTempInstance { get; set; }
        public EnvironmentModuleWeather EnviWeatherInstance { get; set; }

        private void OnEnable() {
            if (EnviTempInstance == null) EnviTempInstance = GetComponent<EnvironmentModuleTemperature>();
            if (EnviWeatherInstance == null) EnviWeatherInstance = GetComponent<EnvironmentModuleWeather>();
        }

        /// <summary>
        /// Melting and gathering both apply in the same call, then the result is clamped to the
        /// caps. Melting uses the global temperature without windchill and only above the melting
        /// point: with a melting temperature of 0, a temperature of 3 and a speed of 0.01, the
        /// level drops by 0.03. Gathering adds the condition's rate times this module's multiplier
        /// and is skipped while no condition is set.
        /// </summary>
        private void UpdateSnowLevel() {
            float temp = EnviTempInstance.Evaluate(false);
            if (temp > snowMeltingTemp) {
                SnowLevel -= (Mathf.Abs(temp - snowMeltingTemp)) * snowMeltingSpeed;
            }

            EnvironmentWeatherConditionProfile weatherCondition = EnviWeatherInstance.CurrentWeatherCondition;
            if (weatherCondition != null) {
                SnowLevel += weatherCondition.SnowGatheringSpeed * snowGatheringSpeed;
            }

            SnowLevel = Mathf.Clamp(SnowLevel, SnowLevelCaps.x, SnowLevelCaps.y);
        }

        /// <summary>
        /// Every entry is a shader property name, and all of them receive the same SnowLevel as a
        /// global float.
        /// </summary>
        private void UpdateSnowMaterials() {
            GlobalMaterialPropertyTargets.ForEach(x => {
                Shader.SetGlobalFloat(Shader.PropertyToID(x), SnowLevel);
            });
        }

        /// <summary>
        /// The level is recomputed before materials are written, so shaders get this minute's
        /// value.
        /// </summary>
        void IEnvironmentTimeListener.OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance) {
            UpdateSnowLevel();
            UpdateSnowMaterials();
        }

        void IEnvironmentTimeListener.OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance) {
        }

        void IEnvironmentTimeListener.OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance) {
        }
    }
}
