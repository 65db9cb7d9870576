/*
 * Holds one flag, set in the inspector on an option asset, that the Y inversion handler reads
 * through Invert.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Game
{
    [CreateAssetMenu(fileName = "ControlsInvertYProfile.asset", menuName = "Settings/Game/ControlsInvertYProfile", order = 2)]
    public class ControlsInvertYProfile : ScriptableObject
    {
        [SerializeField] private bool invert;

        public bool Invert => invert;
    }
}
