/*
 * A create-menu asset that holds one float, zero in a new asset and read-only to code.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Graphics
{
    [CreateAssetMenu(fileName = "TessellationQualityProfile.asset", menuName = "Settings/Graphics/TessellationQualityProfile", order = 2)]
    public class TessellationQualityProfile : ScriptableObject
    {
        [SerializeField] private float value;

        public float Value => value;
    }
}
