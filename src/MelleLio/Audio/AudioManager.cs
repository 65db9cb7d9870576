/*
 * Gives static access to one scene AudioMixer and to the names of its exposed volume parameters,
 * converting between linear volume fractions and decibel values. The instance is found lazily on
 * first use and then cached. GetMixerVolumeFor multiplies a channel's level by the master level,
 * so the result for any channel other than master includes the master attenuation.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace MelleLio.Audio
{
    public class AudioManager : MonoBehaviour
    {
        private static AudioManager instance;
        public static AudioManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<AudioManager>();
                }
                return instance;
            }
        }

        [SerializeField]
        private AudioMixer masterAudioMixer;

        [SerializeField]
        private string propertyMaster;
        /// <summary>
        /// These accessors go through Instance, so they need an AudioManager in the scene.
        /// </summary>
        public static string PropertyMaster { get { return Instance.propertyMaster; } }

        [SerializeField]
        private string propertyDialogue;
        public static string PropertyDialogue { get { return Instance.propertyDialogue; } }

        [SerializeField]
        private string propertyMusic;
        public static string PropertyMusic { get { return Instance.propertyMusic; } }

        [SerializeField]
        private string propertyEnvironment;
        public static string PropertyEnvironment { get { return Instance.propertyEnvironment; } }

        public static float GetMixerVolumeFor(string property)
        {
            if (Instance == null)
            {
                Debug.LogError("Missing Audio Master, falling back to 100% volume");
                return 1f;
            }

            // Starting at 0 dB makes the master factor 1 when the master itself is asked for, so
            // it is not counted twice. Example: master at -6 dB and music at -6 dB give exp(-0.3)
            // × exp(-0.3) ≈ 0.55.
            float fullPropertyVolume = 0f;
            if (property.Equals(PropertyMaster) == false)
            {
                Instance.masterAudioMixer.GetFloat(PropertyMaster, out fullPropertyVolume);
            }
            fullPropertyVolume = AttenuationDbToPercent(fullPropertyVolume);

            float subpropertyVolume;
            Instance.masterAudioMixer.GetFloat(property, out subpropertyVolume);
            subpropertyVolume = AttenuationDbToPercent(subpropertyVolume);

            return fullPropertyVolume * subpropertyVolume;
        }

        public static void SetMixerVolumeFor(string property, float percent)
        {
            float parseVolume = PercentToAttenuationDb(percent);
            Instance.masterAudioMixer.SetFloat(property, parseVolume);
        }

        public static void SetMixerValueFor(string property, float db)
        {
            Instance.masterAudioMixer.SetFloat(property, db);
        }

        public static float PercentToAttenuationDb(float percent)
        {
            // Clamped above zero because the log of zero is negative infinity; float.Epsilon maps
            // to about -2066.
            if (percent < float.Epsilon)
            {
                percent = float.Epsilon;
            }

            // Uses the natural log with a factor of 20, the exact inverse of
            // AttenuationDbToPercent: 0.5 becomes about -13.86 and converts back to 0.5.
            return Mathf.Log(percent) * 20;
        }

        public static float AttenuationDbToPercent(float db)
        {
            return Mathf.Exp(db / 20f);
        }
    }
}
