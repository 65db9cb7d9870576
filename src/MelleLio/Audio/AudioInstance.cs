/*
 * Plays an AudioSource with volume fades in one of three ways: on demand, when the player enters a
 * trigger, or on a timer that checks the distance to the scene's AudioListener. OnEnable caches
 * the source and its inspector clip, and for nature sounds it starts UpdateLogic, which polls the
 * listener distance and calls Play or Stop. Play starts a FadeIn coroutine and, for one-shot
 * playback, a WaitFadeOut that calls Stop shortly before the clip ends. Stop runs FadeOut, which
 * restores the original clip and stops the source. The three coroutine handles are shared state,
 * and Play and Stop cancel them before starting a fade in the other direction.
 */
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioInstance : MonoBehaviour
    {
        public float targetAudioVolume = 1f;
        public float fadeDuration = 3f;

        /// <summary>
        /// Extra margin beyond the source's maxDistance: with maxDistance 20, the sound is started
        /// within 35 units of the listener and stopped at 35 units or more.
        /// </summary>
        public const float SOURCE_IN_OUT_DISTANCE = 15;

        public bool useRandomSounds;
        [ShowIf("useRandomSounds", true), Indent]
        public AudioClip[] randomSounds;

        [Space]
        public bool isNature;
        [ShowIf("isNature", true), Indent]
        public float loopTryInterval = 1;
        [ShowIf("isNature", true), HideIf("loop", true), Indent]
        public int secondsToPlay = 20;
        [ShowIf("isNature", true), Indent]
        public bool loop;

        [Space, HideIf("loop", true)]
        public bool triggerBased;

        /// <summary>
        /// Shared by all instances: the first instance enabled while it is unset searches the scene
        /// for one, and nature sounds skip their distance check while it is null.
        /// </summary>
        public static AudioListener ListenerInstance { get; set; }
        public AudioSource Instance { get; private set; }


        /// <summary>
        /// Clip assigned in the inspector, which FadeOut puts back after a random clip has played.
        /// </summary>
        private AudioClip SourceClip { get; set; }

        /// <summary>
        /// Handles of the running fades, kept so Play and Stop can cancel them; each coroutine sets
        /// its own handle to null when it finishes.
        /// </summary>
        private Coroutine FadeInRoutine { get; set; }
        private Coroutine FadeOutRoutine { get; set; }
        private Coroutine FadeWaitRoutine { get; set; }

        private void OnEnable()
        {
            if (ListenerInstance == null)
            {
                ListenerInstance = FindObjectOfType<AudioListener>();
            }

            Instance = GetComponent<AudioSource>();
            SourceClip = Instance.clip;
            // Autoplay is turned off and the source stopped so that playback only begins through
            // Play and its fade-in.
            Instance.playOnAwake = false;
            Instance.Stop();

            if (isNature)
            {
                Instance.loop = loop;
                StartCoroutine(UpdateLogic());
            }
        }

        /// <summary>
        /// Runs until the component is disabled. One-shot nature sounds call Play on each tick
        /// while the listener is in range, which does nothing while already playing, and fade out
        /// once it leaves. Looping sounds start when in range and idle, and stop when out of range
        /// and playing. Trigger-based one-shots only wait here, because OnTriggerEnter starts them.
        /// </summary>
        private IEnumerator UpdateLogic()
        {
            while (enabled)
            {
                if (ListenerInstance != null)
                {
                    var distance = Vector3.Distance(transform.position, ListenerInstance.transform.position);

                    if (loop == false && triggerBased == false)
                    {
                        if (distance < Instance.maxDistance + SOURCE_IN_OUT_DISTANCE)
                        {
                            Play(false);
                        }
                        else
                        {
                            Stop();
                        }
                    }
                    else if (loop == true)
                    {
                        // A new random clip is chosen only while the source is silent, so a
                        // playing loop is not cut off.
                        if(useRandomSounds && randomSounds.Length != 0 && Instance.isPlaying == false)
                        {
                            Instance.clip = randomSounds[Random.Range(0, randomSounds.Length)];
                        }

                        if (distance < Instance.maxDistance + SOURCE_IN_OUT_DISTANCE && Instance.isPlaying == false)
                        {
                            Play(true);
                        }
                        
                        if (distance >= Instance.maxDistance + SOURCE_IN_OUT_DISTANCE && Instance.isPlaying == true)
                        {
                            Stop();
                        }
                    }
                }

                // Integer Random.Range excludes its upper bound: secondsToPlay 20 gives an upper
                // bound of 20 + 20/3 = 26, so 20 to 25 seconds; 0 to 2 random seconds are then
                // added on the next line. Looping sounds wait loopTryInterval instead.
                var waitingPeriod = loop ? loopTryInterval : Random.Range(secondsToPlay, secondsToPlay + secondsToPlay / 3);
                yield return new WaitForSeconds(waitingPeriod + UnityEngine.Random.Range(0, 2f));
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only one-shot, trigger-based sounds react to triggers; entering again while the
            // sound is still playing is ignored.
            if (triggerBased == false || loop == true)
            {
                return;
            }

            if (other.tag == "Player" && Instance.isPlaying == false)
            {
                Play(false);
            }
        }

        /// <summary>
        /// The loop parameter hides the field of the same name and only sets the source's looping.
        /// A source that is still fading out counts as playing, so Play is ignored until FadeOut
        /// has stopped it.
        /// </summary>
        public void Play(bool loop)
        {
            if (Instance.isPlaying)
            {
                return;
            }
            
            if (useRandomSounds && randomSounds.Length != 0)
            {
                Instance.clip = randomSounds[Random.Range(0, randomSounds.Length)];
            }

            Instance.loop = loop;
            
            if (FadeOutRoutine != null)
            {
                StopCoroutine(FadeOutRoutine);
            }
            FadeOutRoutine = null;
            if (FadeWaitRoutine != null)
            {
                StopCoroutine(FadeWaitRoutine);
            }
            FadeWaitRoutine = null;
            FadeInRoutine = StartCoroutine(FadeIn(targetAudioVolume));

            if (loop == false)
            {
                // One-shot playback schedules its own fade-out: a 10 second clip with fadeDuration
                // 3 starts fading out after 7 seconds of play.
                FadeWaitRoutine = StartCoroutine(WaitFadeOut((Instance.clip.length - fadeDuration)));
            }
        }

        /// <summary>
        /// Cancels any fade-in and any scheduled fade-out, then fades from the current volume, so
        /// stopping halfway through a fade-in starts the fade-out at that level.
        /// </summary>
        public void Stop()
        {
            if (FadeInRoutine != null)
            {
                StopCoroutine(FadeInRoutine);
            }
            FadeInRoutine = null;
            if (FadeWaitRoutine != null)
            {
                StopCoroutine(FadeWaitRoutine);
            }
            FadeWaitRoutine = null;
            FadeOutRoutine = StartCoroutine(FadeOut());
        }

        private IEnumerator FadeIn(float targetVolume)
        {
            Instance.volume = 0;
            Instance.Play();

            // Lerp by deltaTime / fadeDuration closes a fixed share of the remaining gap each
            // frame. At 60 frames per second with fadeDuration 3, each frame moves 1/180 of the
            // way, so the volume approaches the target ever more slowly. The loop ends once the
            // volume is within 0.01 of the target, or when playback stops on its own.
            while (Mathf.Abs(Instance.volume - targetVolume) > 0.01f && Instance.isPlaying)
            {
                Instance.volume = Mathf.Lerp(Instance.volume, targetVolume, Time.deltaTime / fadeDuration);
                yield return new WaitForEndOfFrame();
            }

            FadeInRoutine = null;
        }

        private IEnumerator WaitFadeOut(float secondsToWait)
        {
            // Elapsed frame time is counted instead of using one WaitForSeconds, so if the source
            // stops playing first the wait ends early and Stop is called at once.
            for (float timeWaited = 0; timeWaited < secondsToWait && Instance.isPlaying; timeWaited += Time.deltaTime)
            {
                yield return new WaitForEndOfFrame();
            }

            Stop();
            FadeWaitRoutine = null;
        }

        private IEnumerator FadeOut()
        {
            // Eases toward zero the same way FadeIn eases up, and ends once the volume is below
            // 0.01 or playback has stopped.
            while (Instance.volume > 0.01f && Instance.isPlaying)
            {
                Instance.volume = Mathf.Lerp(Instance.volume, 0, Time.deltaTime / fadeDuration);
                yield return new WaitForEndOfFrame();
            }

            Instance.clip = SourceClip;
            Instance.Stop();

            FadeOutRoutine = null;
        }
    }
}
