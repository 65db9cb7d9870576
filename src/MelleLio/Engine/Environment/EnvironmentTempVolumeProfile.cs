/*
 * Tuning asset for EnvironmentTempVolume: the baseline offset, the minimum multiplier and per-fire
 * gains with their caps. Values are read-only to consumers.
 */
using System;
using UnityEngine;

namespace MelleLio.Engine.Environment
{
    // Holds the temperature volume settings
    [CreateAssetMenu(fileName = "EnviTempVolumeProfile.asset", menuName = "Weather/Temp Volume Profile", order = 1)]
    public class EnvironmentTempVolumeProfile : ScriptableObject
    {
        [SerializeField, Space] private float windChillWeight;

        [SerializeField] private float baselineOffset = 10f;
        [SerializeField] private float globalTempMinMultiplier = 1.5f;

        /// <summary>
        /// The fire count is multiplied by this gain and capped by the max. With the defaults of 10
        /// and 10, a single fire already reaches the cap.
        /// </summary>
        [SerializeField, Space] private float perFireBaselineOffsetGain = 10f;
        [SerializeField] private float maxFireBaselineOffsetGain = 10f;

        /// <summary>
        /// With the defaults 0.2 and 0.3, one fire adds 0.2 to the multiplier, and two or more add
        /// the capped 0.3.
        /// </summary>
        [SerializeField] private float perFireTempMinMultiplierGain = 0.2f;
        [SerializeField] private float maxFireTempMinMultiplierGain = 0.3f;

        public float GlobalTempMinMultiplier { get => globalTempMinMultiplier; }


        public float BaselineOffset { get => baselineOffset; }
        public float PerFireBaselineOffsetGain { get => perFireBaselineOffsetGain; }
        public float MaxFireTempMinMultiplierGain { get => maxFireTempMinMultiplierGain; }
        public float PerFireTempMinMultiplierGain { get => perFireTempMinMultiplierGain; }
        public float MaxFireBaselineOffsetGain { get => maxFireBaselineOffsetGain; }
        public float WindChillWeight { get => windChillWeight; }
    }
}
