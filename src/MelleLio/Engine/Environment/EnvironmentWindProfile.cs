/*
 * Asset of wind tuning: base speed and its jitter range, direction jitter, an optional fixed
 * direction and the shelter raycast range. EnvironmentModuleWind reads these values each hourly
 * tick and for shelter queries.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Environment
{
    // Holds the wind settings
    [HideMonoScript]
    [CreateAssetMenu(fileName = "EnviWindPreset.asset", menuName = "Weather/Wind Preset", order = 1)]
    public class EnvironmentWindProfile : ScriptableObject 
    {
        // ---
        // General Settings
        // ---

        [Title("General Settings")]
        [SerializeField] private float windSpeed = 30f;
        /// <summary>
        /// Tick adds a uniform draw between x and y to the speed. The slider limits it to −5..20
        /// only in the inspector.
        /// </summary>
        [SerializeField, MinMaxSlider(-5f, 20f)] private Vector2 windJitter = Vector2.zero;

        // ---
        // Direction Settings
        // ---

        [Title("Direction Settings")]
        [SerializeField, MinMaxSlider(-180f, 180f)] private Vector2 windDirectionJitter = new Vector2(-180f, 180f);
        /// <summary>
        /// When set, Tick replaces the accumulated direction with windDirection before adding
        /// jitter.
        /// </summary>
        [SerializeField] private bool windOverrideDirection = false;
        [SerializeField, Indent(2), Range(0, 360), ShowIf("windOverrideDirection", true)] private float windDirection = 0f;

        // ---
        // Wind Dynamic Phyiscs
        // ---

        [Title("Wind Dynamic Physics")]
        [SerializeField] private float windShelterRange;
        

        public float WindSpeed { get => windSpeed; }
        public Vector2 WindJitter { get => windJitter; }

        public Vector2 WindDirectionJitter { get => windDirectionJitter; }
        public bool WindOverrideDirection { get => windOverrideDirection; }
        public float WindDirection { get => windDirection; }

        /// <summary>
        /// The raycast distance and divisor for shelter weight. Cover closer than half this range
        /// lowers the weight.
        /// </summary>
        public float WindShelterRange { get => windShelterRange; }
    }
}
