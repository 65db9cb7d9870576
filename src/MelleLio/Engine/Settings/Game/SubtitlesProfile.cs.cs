/*
 * Holds one flag, set in the inspector, that SubtitlesHandler copies to the audio singleton to
 * allow or block subtitles.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Game
{
    [CreateAssetMenu(fileName = "SubtitlesProfile.asset", menuName = "Settings/Game/SubtitlesProfile", order = 2)]
    public class SubtitlesProfile : ScriptableObject
    {
        [SerializeField] private bool useSubtitles;

        public bool UseSubtitles => useSubtitles;
    }
}
