/*
 * A create-menu asset that holds one language name, set in the Inspector and read-only to code.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Audio
{
    [CreateAssetMenu(fileName = "AudioLanguageProfile.asset", menuName = "Settings/Audio/AudioLanguageProfile", order = 2)]
    public class AudioLanguageProfile : ScriptableObject
    {
        [SerializeField] private string language;

        public string Language => language;
    }
}
