/*
 * Holds one string, set in the inspector, that LanguageHandler passes to the localization manager
 * as the locale.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Game
{
    [CreateAssetMenu(fileName = "LanguageProfile.asset", menuName = "Settings/Game/LanguageProfile", order = 2)]
    public class LanguageProfile : ScriptableObject
    {
        [SerializeField] private string value;

        public string Value => value;
    }
}
