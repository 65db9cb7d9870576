/*
 * Plays a soundtrack chosen from the trigger volumes the listener is inside, fading between clips.
 * SoundtrackTrigger forwards enter and exit events from colliders with a SoundtrackListener in
 * their children. The listener keeps those triggers sorted by descending priority and plays the
 * clip of the first one. Play and Stop each cancel the other's coroutine, so only the latest
 * request's fade runs. TargetClip holds the clip last requested, so asking again for that clip
 * does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelleLio.Audio
{
    public class SoundtrackListener : MonoBehaviour
    {
        public AudioSource soundtrackSource;
        public List<SoundtrackTrigger> soundtrackQueue;

        [Space]
        public float fadeSmoothTime;
        public float fadeMaxSpeed;
        private float fadeVelocityRef = 0;

        [Space]
        public float volumeSmoothTime;
        public float volumeMaxSpeed;
        private float volumeVelocityRef = 0;

        public float targetVolume = 0.35f;

        private Coroutine FadeOutRoutine { get; set; }
        private Coroutine FadeInRoutine { get; set; }
        private AudioClip TargetClip { get; set; }

        public void TriggerEnetered(SoundtrackTrigger trigger)
        {
            // A trigger is queued at most once. Sorting after each add puts the highest priority
            // first: queued priorities 1 and 5 give 5 at index 0. Among equal priorities the
            // stable sort keeps the earlier entry first.
            if (soundtrackQueue.Contains(trigger))
                return;
            soundtrackQueue.Add(trigger);

            soundtrackQueue = soundtrackQueue
                .OrderByDescending(x => x.priority)
                .ToList();

            Play(soundtrackQueue[0].targetClip, soundtrackQueue[0].loop);
        }
        public void TriggerLeaved(SoundtrackTrigger trigger)
        {
            // After a removal the new head plays, which is a no-op when its clip is already the
            // target. An empty queue fades out instead.
            soundtrackQueue.Remove(trigger);
            if (soundtrackQueue.Count > 0)
                Play(soundtrackQueue
                    [0]
                    .targetClip,
                    soundtrackQueue
                    [0]
                    .loop);
            else
                Stop();
        }

        public void Play(AudioClip clip, bool loop)
        {
            // Returning here keeps repeated enters from restarting a fade of the clip already
            // requested.
            if (TargetClip == clip)
                return;
            TargetClip = clip;

            // A pending fade-out is cancelled so it cannot stop and clear the source after the new
            // clip starts.
            if (FadeOutRoutine != null)
            {
                StopCoroutine(FadeOutRoutine);
                FadeOutRoutine = null;
            }

            if (FadeInRoutine != null)
                StopCoroutine(FadeInRoutine);
            FadeInRoutine = StartCoroutine(FadeIn(clip, loop));
        }
        public void Stop()
        {
            // Clearing the target lets a later Play of the same clip go through.
            TargetClip = null;
            if (FadeInRoutine != null)
            {
                StopCoroutine(FadeInRoutine);
                FadeInRoutine = null;
            }
            if (FadeOutRoutine != null)
                StopCoroutine(FadeOutRoutine);
            FadeOutRoutine = StartCoroutine(FadeOut());

        }

        private IEnumerator FadeIn(AudioClip clip, bool loop)
        {
            // The nested FadeOut runs inline, so the old clip reaches silence before the clip is
            // swapped.
            if (soundtrackSource.isPlaying)
                yield return FadeOut();

            soundtrackSource.clip = clip;
            soundtrackSource.loop = loop;
            soundtrackSource.volume = 0;
            soundtrackSource.Play();

            // SmoothDamp only approaches its target, so the loop ends within 0.01: with
            // targetVolume 0.35 it stops once volume reaches 0.34.
            while (soundtrackSource.volume < targetVolume - 0.01f)
            {
                yield return new WaitForEndOfFrame();

                soundtrackSource.volume = Mathf.SmoothDamp(soundtrackSource.volume,
                    targetVolume,
                    ref fadeVelocityRef,
                    fadeSmoothTime,
                    fadeMaxSpeed);
            }

            FadeInRoutine = null;
        }
        private IEnumerator FadeOut()
        {
            while (soundtrackSource.volume > 0.01f)
            {
                yield return new WaitForEndOfFrame();

                soundtrackSource.volume = Mathf.SmoothDamp(soundtrackSource.volume, 0,
                    ref fadeVelocityRef,
                    fadeSmoothTime,
                    fadeMaxSpeed);
            }

            // The volume is forced to exactly 0 after the loop stops below 0.01.
            soundtrackSource.Stop();
            soundtrackSource.clip = null;
            soundtrackSource.volume = 0;
            FadeOutRoutine = null;
        }
    }

    public class SoundtrackTrigger : MonoBehaviour
    {

        public int priority;
        public AudioClip targetClip;
        public bool loop = true;

        public void OnTriggerEnter(Collider other)
        {
            // Objects with no listener in their hierarchy are ignored.
            SoundtrackListener soundtrackListener = other.GetComponentInChildren<SoundtrackListener>();

            if (soundtrackListener == null)
                return;

            soundtrackListener.TriggerEnetered(this);
        }
        public void OnTriggerExit(Collider other)
        {
            SoundtrackListener soundtrackListener = other.GetComponentInChildren<SoundtrackListener>();

            if (soundtrackListener == null)
                return;

            soundtrackListener.TriggerLeaved(this);
        }
    }
}
