/*
 * A create-menu asset that bundles shadow settings and exposes each one read-only: a resolution,
 * three sample counts (test, filter and denoise), a PCSS switch, cascade blending and shadow
 * distance.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Graphics
{
    [CreateAssetMenu(fileName = "ShadowQualityProfile.asset", menuName = "Settings/Graphics/ShadowQualityProfile", order = 2)]
    public class ShadowQualityProfile : ScriptableObject
    {
        /// <summary>
        /// No field has an initializer, so a new asset starts with every number at zero and PCSS
        /// off until they are set in the Inspector.
        /// </summary>
        [SerializeField] private int shadowResolution;
        [SerializeField] private int testSamples;
        [SerializeField] private int filterSamples;
        [SerializeField] private int denoiseSamples;
        [SerializeField] private bool pcssEnabled;
        [SerializeField] private float cascadeBlending;
        [SerializeField] private float shadowDistance;

        public int ShadowResolution => shadowResolution;
        public int TestSamples => testSamples;
        public int FilterSamples => filterSamples;
        public int DenoiseSamples => denoiseSamples;
        public bool PcssEnabled => pcssEnabled;
        public float CascadeBlending => cascadeBlending;
        public float ShadowDistance => shadowDistance;
    }
}
