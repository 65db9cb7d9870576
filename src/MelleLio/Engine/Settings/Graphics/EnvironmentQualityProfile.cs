/*
 * A create-menu asset pairing a LOD bias (1 by default) with a maximum object LOD (0 by default),
 * both read-only to code.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Graphics
{
    [CreateAssetMenu(fileName = "EnvironmentQualityProfile.asset", menuName = "Settings/Graphics/EnvironmentQualityProfile", order = 2)]
    public class EnvironmentQualityProfile : ScriptableObject
    {
        [SerializeField] private float lodBias = 1f;
        [SerializeField] private int maxObjectLOD;

        public float LodBias => lodBias;
        public int MaxObjectLOD => maxObjectLOD;
    }
}
