/*
 * A create-menu asset that holds one maximum texture LOD integer, zero in a new asset and
 * read-only to code.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Graphics
{
    [CreateAssetMenu(fileName = "TextureQualityProfile.asset", menuName = "Settings/Graphics/TextureQualityProfile", order = 2)]
    public class TextureQualityProfile : ScriptableObject
    {
        [SerializeField] private int maxTextureLod;

        public int MaxTextureLod => maxTextureLod;
    }
}
