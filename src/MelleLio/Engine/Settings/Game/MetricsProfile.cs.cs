/*
 * Holds one flag, set in the inspector, that MetricsHandler copies to UnitsUtils to choose
 * imperial units.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Game
{
    [CreateAssetMenu(fileName = "MetricsProfile.asset", menuName = "Settings/Game/MetricsProfile", order = 2)]
    public class MetricsProfile : ScriptableObject
    {
        [SerializeField] private bool useImperial;

        public bool UseImperial => useImperial;
    }
}
