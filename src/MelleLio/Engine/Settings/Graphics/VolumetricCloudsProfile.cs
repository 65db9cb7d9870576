/*
 * A create-menu asset that holds one EnviroVolumeCloudsQuality value, set in the Inspector and
 * handed out read-only through Values.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Graphics
{
    [CreateAssetMenu(fileName = "VolumetricCloudsProfile.asset", menuName = "Settings/Graphics/VolumetricCloudsProfile", order = 2)]
    public class VolumetricCloudsProfile : ScriptableObject
    {
        [SerializeField] private EnviroVolumeCloudsQuality values;

        public EnviroVolumeCloudsQuality Values => values;
    }
}
