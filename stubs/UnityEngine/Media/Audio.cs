// Stand-in for Unity's AudioSource, AudioClip and AudioListener: store what is set and follow playback on the game clock; nothing is heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public float length { get; private set; }

        // As Unity's: the start and tests make clips with it; length = lengthSamples / frequency.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public sealed class AudioListener : Behaviour
    {
        static AudioListener()
        {
            EngineHost.Resetting += () => volume = 1f;
        }

        public static float volume { get; set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        private bool playing;
        private float playStart;
        private float oneShotsEnd = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float maxDistance { get; set; } = 500f;

        // Playing from Play until Stop, or until a non-looping clip has run its length (at its pitch) on Time.time;
        // one-shots keep it playing until the longest of them ends.
        public bool isPlaying
        {
            get
            {
                if (playing && !loop && (clip == null || (Time.time - playStart) * Mathf.Abs(pitch) >= clip.length))
                {
                    playing = false;
                }
                return playing || Time.time < oneShotsEnd;
            }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            playing = true;
            playStart = Time.time;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null || pitch == 0f)
            {
                return;
            }
            oneShotsEnd = Mathf.Max(oneShotsEnd, Time.time + clip.length / Mathf.Abs(pitch));
        }

        public void Stop()
        {
            playing = false;
            oneShotsEnd = float.NegativeInfinity;
        }

        // Unity plays the clip on a temporary object at that point; nothing is heard here and nothing is left behind.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
        }
    }
}
