// Stand-in for Unity's ParticleSystem: stores its module settings and follows play/pause/stop on the game clock; emits nothing.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public sealed class ParticleSystem : Component
    {
        private bool playing;
        private bool paused;
        private float playStart;
        private float pauseStart;
        private float duration = 5f;
        private bool loop = true;
        private float rateOverTimeMultiplier = 10f;
        private float rateOverDistanceMultiplier;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        // Playing from Play until Stop, or until a non-looping system has run its duration on Time.time; not while paused.
        public bool isPlaying
        {
            get
            {
                // A non-looping system stops here exactly when its duration has run; in Unity it
                // stays playing until its last particles die, which can be up to a particle
                // lifetime later.
                if (playing && !loop && (paused ? pauseStart : Time.time) - playStart >= duration)
                {
                    playing = false;
                    paused = false;
                }
                return playing && !paused;
            }
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (system.paused)
                {
                    system.playStart += Time.time - system.pauseStart;
                    system.paused = false;
                }
                else if (!system.isPlaying)
                {
                    system.playing = true;
                    system.playStart = Time.time;
                }
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (system.isPlaying)
                {
                    system.paused = true;
                    system.pauseStart = Time.time;
                }
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                // stopBehavior is ignored, so both kinds end play at once; in Unity, StopEmitting
                // lets the particles already alive run out, and only StopEmittingAndClear removes
                // them at once.
                system.playing = false;
                system.paused = false;
            }
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        // Modules are structs as in Unity; their setters write through to the system.
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.duration; }
                set { system.duration = value; }
            }

            public bool loop
            {
                get { return system.loop; }
                set { system.loop = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float rateOverTimeMultiplier
            {
                get { return system.rateOverTimeMultiplier; }
                set { system.rateOverTimeMultiplier = value; }
            }

            public float rateOverDistanceMultiplier
            {
                get { return system.rateOverDistanceMultiplier; }
                set { system.rateOverDistanceMultiplier = value; }
            }
        }
    }
}
