/*
 * Asset of temperature settings: a year-mean curve, a daily curve, a jitter range and two 0–1
 * influence factors. It exposes them read-only and leaves evaluation to its consumers.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Environment
{
    // Holds the temperature settings
    [HideMonoScript]
    [CreateAssetMenu(fileName = "EnviTempPreset.asset", menuName = "Weather/Temp Preset", order = 1)]
    public class EnvironmentTempProfile : ScriptableObject 
    {
        [SerializeField, Tooltip("values added to the temperature reference")] 
        private AnimationCurve tempYearMean;
        [SerializeField] private AnimationCurve tempDay;
        /// <summary>
        /// Min and max form a pair. Nothing here enforces min ≤ max.
        /// </summary>
        [SerializeField, Space] private float tempJitterMin;
        [SerializeField] private float tempJitterMax;

        /// <summary>
        /// The Range attributes keep both influences in [0, 1] only in the inspector.
        /// </summary>
        [SerializeField, Space, Range(0f, 1f)] private float tempAltitudeInfluence = 1f;
        [SerializeField, Range(0f, 1f)] private float tempIslandCenterInfluence = 1f;

        /// <summary>
        /// The AnimationCurve objects are returned by reference, so editing a returned curve edits
        /// the asset itself.
        /// </summary>
        public AnimationCurve TempYearMean { get => tempYearMean; }
        public AnimationCurve TempDay { get => tempDay; }
        public float TempJitterMin { get => tempJitterMin; }
        public float TempJitterMax { get => tempJitterMax; }
        public float TempAltitudeInfluence { get => tempAltitudeInfluence; }

        public float TempIslandCenterInfluence { get => tempIslandCenterInfluence; }
    }
}
