/*
 * A create-menu asset with a terrain pixel error (5 by default) and a height-map LOD limit (0 by
 * default), both read-only to code.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Graphics
{
    [CreateAssetMenu(fileName = "TerrainQualityProfile.asset", menuName = "Settings/Graphics/TerrainQualityProfile", order = 2)]
    public class TerrainQualityProfile : ScriptableObject
    {
        [SerializeField] private float pixelError = 5f;
        [SerializeField] private int heightMapLodLimit;

        public float PixelError => pixelError;
        public int HeightMapLodLimit => heightMapLodLimit;
    }
}
