/*
 * Runs the survivor's periodic effects. On enable, one coroutine is started per descriptor. Each
 * coroutine waits a slightly randomized cycle, then decides whether the effect fires from idling,
 * chance rolls, stat, affliction, sanity, weather, indoor state and cooldown. When it fires, it
 * plays the target and a queued dialogue line. PlayEffect fires a descriptor by id on demand and
 * shares the same per-descriptor cooldown timestamp; all coroutines stop on disable while
 * descriptors keep their runtime state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelleLio.Engine.Environment;
using MelleLio.Game.Survivor.Audio;
using MelleLio.Game.Survivor.Health;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Effects
{
    public class SurvivorEffects : MonoBehaviour
    {
        [OnInspectorGUI("DrawTitle", false)]
        [SerializeField]
        private List<SurvivorEffectDescriptor> effectDescriptors;

        [SerializeField]
        private float idingDistanceTreshold;

        [SerializeField]
        private bool debugLog;

        public List<SurvivorEffectDescriptor> EffectDescriptors => effectDescriptors;
        public float IdingDistanceTreshold => idingDistanceTreshold;
        private List<Coroutine> EffectRoutines { get; set; }
        private SurvivorHealth SurvivorHealthInstance { get; set; }
        private SurvivorAudio SurvivorAudioInstance { get; set; }

        private Vector3 IdlingLocation { get; set; }

        /// <summary>
        /// Components are looked up once and kept afterwards. The routine list is cleared before
        /// refilling, so each enable starts one coroutine per descriptor.
        /// </summary>
        private void OnEnable()
        {
            if (SurvivorHealthInstance == null)
            {
                SurvivorHealthInstance = GetComponent<SurvivorHealth>();
            }

            if (SurvivorAudioInstance == null)
            {
                SurvivorAudioInstance = GetComponent<SurvivorAudio>();
            }

            if (EffectRoutines == null)
            {
                EffectRoutines = new List<Coroutine>();
            }
            else
            {
                EffectRoutines.Clear();
            }

            EffectDescriptors.ForEach(x =>
            {
                EffectRoutines.Add(StartCoroutine(EffectCoroutineTask(x)));
            });
        }

        private void OnDisable()
        {
            EffectRoutines.ForEach(StopCoroutine);
            EffectRoutines.Clear();
        }

        private IEnumerator EffectCoroutineTask(SurvivorEffectDescriptor effect)
        {
            while (enabled)
            {
                // Random.Range with ints excludes its upper bound, and the bounds use integer
                // division. Duration 40 gives Range(2, 4), so a 42 or 43 second cycle; any
                // Duration under 20 gives Range(0, 0) and no extra.
                int nextDuration = effect.Duration + Random.Range(effect.Duration / 20, effect.Duration / 10);
                yield return new WaitForSeconds(nextDuration - 0.1f);

                bool isIdling = true;

                // The survivor counts as idling only while it stays within the threshold of the
                // last anchor. Moving farther resets the anchor to the current position, so idling
                // is measured from there.
                if (Vector3.Distance(IdlingLocation, transform.position) > IdingDistanceTreshold)
                {
                    isIdling = false;
                    IdlingLocation = transform.position;
                }

                // Idling gives an activation path that needs no condition. Otherwise the plain
                // chance roll isPassive is used only when a tied condition below matches, and each
                // check runs only while isActive is still false.
                bool isActive = isIdling ? Random.Range(0f, 1f) < effect.ChanceIdling : false;

                bool isPassive = Random.Range(0f, 1f) < effect.Chance;

                // Stat Check
                if (effect.IsStatTied && !isActive)
                {
                    // The stat is matched by its data asset. For example, range 0.2 to 0.5 matches
                    // a value of 0.2 but not 0.5.
                    StatRuntime stat =
                        SurvivorHealthInstance.RuntimeStats.Find(x => x.Data == effect.TargetStat);

                    if (effect.StatRange.x <= stat.CurrentValue && stat.CurrentValue < effect.StatRange.y)
                    {
                        isActive = isPassive;
                    }
                }

                // Affliction check
                if (effect.IsAfflictionTied && !isActive)
                {
                    // Matches when any enabled affliction's data appears in the descriptor's
                    // target list.
                    if (SurvivorHealthInstance.EnabledAfflictions().Any(x => effect.TargetAffliction.Contains(x.Data)))
                    {
                        isActive = isPassive;
                    }
                }

                // Sanity Check
                if (effect.IsSanityTied && !isActive)
                {
                    if (effect.SanityRange.x <= SurvivorHealthInstance.SanityLevel &&
                        SurvivorHealthInstance.SanityLevel < effect.SanityRange.y)
                    {
                        isActive = isPassive;
                    }
                }

                if (effect.IsWeatherTied && !isActive)
                {
                    EnvironmentWeatherConditionProfile weather =
                        EnvironmentModuleWeather.Instance.CurrentWeatherCondition;
                    if (effect.TargetWeather == weather)
                    {
                        isActive = isPassive;
                    }
                }

                // Any count of inside volumes above zero vetoes the effect, even one chosen by the
                // idling roll.
                if (effect.ExteriorsOnly && SurvivorHealthInstance.IsInsideVolumes > 0)
                {
                    isActive = false;
                }

                // Only an active effect whose cooldown has elapsed stamps the play time; one still
                // cooling down is switched off without resetting the timer.
                if (Time.time - effect.TimeSinceLastPlay > effect.CooldownDuration && isActive)
                {
                    effect.TimeSinceLastPlay = Time.time;
                }
                else
                {
                    isActive = false;
                }

                switch (effect.Type)
                {
                    case SurvivorEffectDescriptor.EffectType.camera:
                        if (isActive && effect.TargetAsCamera)
                        {
                            effect.TargetAsCamera.Play(nextDuration);
                        }

                        break;
                    case SurvivorEffectDescriptor.EffectType.particle:
                        if (isActive && effect.TargetAsParticle)
                        {
                            // The particle duration is rewritten only while the system is stopped,
                            // set to the cycle length less 0.05 seconds.
                            if (!effect.TargetAsParticle.isPlaying)
                            {
                                var main = effect.TargetAsParticle.main;
                                main.duration = nextDuration - 0.05f;
                            }

                            effect.TargetAsParticle.Play();
                        }

                        break;
                    case SurvivorEffectDescriptor.EffectType.postfx:
                        if (isActive && effect.TargetAsPost)
                        {
                            effect.TargetAsPost.Play(nextDuration);
                        }

                        break;
                    case SurvivorEffectDescriptor.EffectType.objectActivation:
                        if (isActive && effect.TargetAsObject)
                        {
                            effect.TargetAsObject.SetActive(true);
                        }

                        break;
                }

                // audioOnly descriptors reach this point with no target played. Each clip is taken
                // from the front of the shuffled queue and removed, and a fresh shuffle starts
                // once the queue runs empty.
                if (isActive && effect.DialoguesList.Count > 0)
                {
                    if (effect.DialoguesQueue == null || effect.DialoguesQueue.Count == 0)
                    {
                        effect.DialoguesQueue = effect.DialoguesList.OrderBy(x => Random.Range(0, 9999)).ToList();
                    }

                    SurvivorAudioInstance.DialoguePlay(effect.DialoguesQueue[0], false);
                    effect.DialoguesQueue.RemoveAt(0);

                    Debug.Log(
                        $"[Survivor Effects] {effect.Name} was triggered {(isPassive ? "actively" : "passively")}");
                }
            }
        }

        /// <summary>
        /// Manual trigger by id that skips the idling, chance and condition rolls but honors the
        /// shared cooldown. An empty id does nothing, and an unknown id only logs a warning.
        /// </summary>
        [Button]
        public void PlayEffect(string effectId)
        {
            if (string.IsNullOrEmpty(effectId))
            {
                return;
            }

            SurvivorEffectDescriptor effect = EffectDescriptors.Find(x => x.Id == effectId);

            if (effect == null)
            {
                Debug.LogWarning($"Trying to play non existent survivor effect: {effectId}");
                return;
            }

            if (debugLog)
            {
                Debug.Log($"[Survivor Effects] {effect.Name} was triggered ");
            }

            // Blocked calls leave TimeSinceLastPlay untouched, so the cooldown keeps counting from
            // the last successful play.
            if (Time.time - effect.TimeSinceLastPlay < effect.CooldownDuration)
            {
                return;
            }

            effect.TimeSinceLastPlay = Time.time;

            switch (effect.Type)
            {
                case SurvivorEffectDescriptor.EffectType.camera:
                    effect.TargetAsCamera.Play(effect.Duration);
                    break;
                case SurvivorEffectDescriptor.EffectType.particle:
                    effect.TargetAsParticle.Play();
                    break;
                case SurvivorEffectDescriptor.EffectType.postfx:
                    effect.TargetAsPost.Play(effect.Duration);
                    break;
            }

            if (effect.DialoguesList.Count > 0)
            {
                // Picks a clip at random from the full list, separate from the shuffled queue used
                // by the periodic rolls.
                SurvivorAudioInstance.DialoguePlay(effect.DialoguesList[Random.Range(0, effect.DialoguesList.Count)], false);
            }
        }
    }
}
