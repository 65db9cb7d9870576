// Stand-in for Unity's PlayableDirector, PlayableAsset and TimelineAsset: a playing director's time runs on the loop
// up to its asset's duration, then it stops and raises `stopped`; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1
    }

    public class PlayableAsset : ScriptableObject
    {
        // Settable in the stand-in: the start gives each timeline its length in seconds.
        public double duration { get; set; }
    }

    public class PlayableDirector : Behaviour
    {
        private static readonly List<PlayableDirector> Playing = new List<PlayableDirector>();

        static PlayableDirector()
        {
            EngineHost.BeforeUpdate += AdvanceDirectors;
            EngineHost.Resetting += Playing.Clear;
        }

        public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset { get; set; }
        /// <summary>
        /// Only the director itself moves time here, so code cannot seek by setting it, as Unity
        /// allows.
        /// </summary>
        public double time { get; private set; }
        public PlayState state { get; private set; }

        public void Play(PlayableAsset asset)
        {
            if (state == PlayState.Playing)
            {
                Stop();
            }
            playableAsset = asset;
            if (asset == null)
            {
                return;
            }
            time = 0d;
            state = PlayState.Playing;
            Playing.Add(this);
        }

        public void Stop()
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            state = PlayState.Paused;
            time = 0d;
            Playing.Remove(this);
            stopped?.Invoke(this);
        }

        private static void AdvanceDirectors()
        {
            Playing.RemoveAll(director => director == null);
            foreach (PlayableDirector director in Playing.ToArray())
            {
                if (!director.enabled || !director.gameObject.activeInHierarchy)
                {
                    continue;
                }
                director.time += Time.deltaTime;
                if (director.time >= director.playableAsset.duration)
                {
                    director.Stop();
                }
            }
        }
    }
}

namespace UnityEngine.Timeline
{
    public class TimelineAsset : UnityEngine.Playables.PlayableAsset
    {
    }
}
