/*
 * Holds one flag, set in the inspector on an option asset, that the X inversion handler reads
 * through Invert.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Game
{
    [CreateAssetMenu(fileName = "ControlsInvertXProfile.asset", menuName = "Settings/Game/ControlsInvertXProfile", order = 2)]
    public class ControlsInvertXProfile : ScriptableObject
    {
        [SerializeField] private bool invert;

        public bool Invert => invert;
    }
}
