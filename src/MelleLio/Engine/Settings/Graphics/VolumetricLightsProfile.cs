/*
 * A create-menu asset with a sample count and an on/off flag for volumetric lights, zero and false
 * in a new asset, both read-only.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Graphics
{
    [CreateAssetMenu(fileName = "VolumetricLightsProfile.asset", menuName = "Settings/Graphics/VolumetricLightsProfile", order = 2)]
    public class VolumetricLightsProfile : ScriptableObject
    {
        [SerializeField] private int sampleCount;
        [SerializeField] private bool volumetricLights;

        public int SampleCount => sampleCount;
        public bool VolumetricLights => volumetricLights;
    }
}
