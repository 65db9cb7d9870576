/*
 * Holds two flags set in the inspector on an option asset created from the Settings/Game menu,
 * exposed read-only as UseDiscord and UseTracking.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Game
{
    [CreateAssetMenu(fileName = "DiscordProfile.asset", menuName = "Settings/Game/DiscordProfile", order = 2)]
    public class DiscordProfile : ScriptableObject
    {
        [SerializeField] private bool useDiscord;
        [SerializeField] private bool useTracking;

        public bool UseDiscord => useDiscord;

        public bool UseTracking => useTracking;
    }
}
