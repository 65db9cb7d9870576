/*
 * A create-menu asset with one on/off flag, false in a new asset and read-only to code.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Graphics
{
    [CreateAssetMenu(fileName = "ShadowContactQualityProfile.asset", menuName = "Settings/Graphics/ShadowContactQualityProfile", order = 2)]
    public class ShadowContactQualityProfile : ScriptableObject
    {
        [SerializeField] private bool enabled;

        public bool Enabled => enabled;
    }
}
