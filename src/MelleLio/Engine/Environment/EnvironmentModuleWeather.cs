/*
 * Picks a climate and a weather condition within it, and drives the Enviro sky and the weather
 * listeners from those choices. OnEnable copies every distinct Enviro preset referenced by the
 * climates into the target zone and registers for time callbacks. From then on, every sixtieth
 * unpaused minute runs UpdateWeather. UpdateWeather ages cooldowns, replaces the climate once its
 * duration is reached, picks a new condition through weighted random rolls filtered by cooldown
 * and difficulty, and notifies weather listeners, plus aurora listeners while the aurora is bright
 * enough. Saving stores the climate and condition names with their durations, and loading restores
 * them a few frames later through the force methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DraleNo.Engine;
using DraleNo.Engine.Utils;
using MelleLio.Engine;
using MelleLio.Engine.Saves;
using MelleLio.Game.Difficulty;
using MelleLio.Game.Survivor.Health;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Environment {
    // This module handles the weather conditions and their flow
    // Upon a change of weather condition, it calculates the next one
    // based on what climates are possible, currently in use and what
    // weather conditions are possible within those climates.

    [HideMonoScript]
    public class EnvironmentModuleWeather:MonoBehaviour, IEnvironmentTimeListener, ISaveable {
        /// <summary>
        /// Instance fills this by searching the scene whenever it is still null.
        /// </summary>
        public static EnvironmentModuleWeather instance;

        [SerializeField]
        [OnInspectorGUI("DrawTitle")]
        private bool paused = false;
        [Space]
        [SerializeField]
        private int defaultWeatherConditionDuration = 1;
        [SerializeField]
        private int defaultWeatherClimateDuration = 1;

        [TitleAttribute("Weather Settings")]
        [SerializeField]
        [InlineEditor(InlineEditorModes.GUIOnly, InlineEditorObjectFieldModes.Boxed)]
        private List<EnvironmentWeatherClimateProfile> climateProfiles = new List<EnvironmentWeatherClimateProfile>();

        [TitleAttribute("Enviro Settings")]
        [SerializeField]
        private EnviroZone targetEnviroZone;

        [TitleAttribute("Wellbeing Settings")]
        [SerializeField]
        private WellbeingAction wellbeingOnAurora;

        [TitleAttribute("Difficulty Settings")]
        [SerializeField]
        private string difficultyPropWeatherDurationMultiplier;

        /// <summary>
        /// Counts unpaused minutes since the last UpdateWeather and resets at 60.
        /// </summary>
        private int minutesSinceUpdate = 0;

        public static EnvironmentModuleWeather Instance {
            get {
                if (instance == null) instance = FindObjectOfType<EnvironmentModuleWeather>();

                return instance;
            }
        }
        public bool Paused {
            get => paused;
            private set => paused = value;
        }
        public int DefaultWeatherConditionDuration {
            get => defaultWeatherConditionDuration;
        }
        public int DefaultWeatherClimateDuration {
            get => defaultWeatherClimateDuration;
        }
        public EnviroZone TargetEnviroZone {
            get => targetEnviroZone;
        }
        public List<EnvironmentWeatherClimateProfile> ClimateProfiles {
            get => climateProfiles;
        }
        public WellbeingAction WellbeingOnAurora {
            get => wellbeingOnAurora;
        }
        public EnvironmentWeatherClimateProfile CurrentWeatherClimate { get; set; }
        public EnvironmentWeatherConditionProfile CurrentWeatherCondition { get; set; }
        public float CloudsTimeScale { get; set; } = 1f;
        /// <summary>
        /// Holds conditions that ComputeNextWeather must skip. Each entry ages by one per
        /// UpdateWeather and is removed once it passes its profile's CooldownDuration.
        /// </summary>
        private List<EnvironmentWeatherConditionCooldown> CooldownConditions { get; set; }
        public EnvironmentCore CoreInstance { get; set; }
        public int CurrentClimateDuration { get; set; }
        public int CurrentConditionDuration { get; set; }

        private void OnEnable() {
            CoreInstance = GetComponent<EnvironmentCore>();
            if (CooldownConditions == null) CooldownConditions = new List<EnvironmentWeatherConditionCooldown>();

            // Rebuilds the zone's preset list from scratch so it matches the climate profiles.
            // Entries with no profile or no preset are logged and skipped, and a preset shared by
            // several conditions is added only once.
            TargetEnviroZone.zoneWeatherPresets.Clear();
            foreach (var item in ClimateProfiles) {
                foreach (var item2 in item.WeatherConditionProfiles) {
                    if (item2.Profile == null) {
                        Debug.LogWarning("Weather profile not assigned in " + item.WeatherClimateName);
                        continue;
                    }

                    if (item2.Profile.EnviroWeatherPreset == null) {
                        Debug.LogWarning("Enviro profile not assigned in " + item2.Profile.WeatherConditionName);
                        continue;
                    }

                    if (TargetEnviroZone.zoneWeatherPresets.Contains(item2.Profile.EnviroWeatherPreset)) continue;

                    TargetEnviroZone.zoneWeatherPresets.Add(item2.Profile.EnviroWeatherPreset);
                }
            }

            // Registration needs EnvironmentCore.Instance to exist when this component is enabled.
            EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
        }
        private void OnDisable() {
            if (EnvironmentCore.Instance) {
                EnvironmentCore.Instance.DeregisterTimeListener(this);
            }
        }
        private void FixedUpdate() {
            // Cloud animation follows the clock speed: with CloudsTimeScale 1 and a time
            // multiplier of 2, clouds move twice as fast.
            EnviroSky.instance.cloudsSettings.cloudsTimeScale = CloudsTimeScale * CoreInstance.TimeMultiplier;
        }

        public void Pause() {
            Paused = true;
        }
        public void Unpause() {
            Paused = false;
        }
        /// <summary>
        /// Sets the condition directly, bypassing the random choice and the duration check, and
        /// restarts its duration count. A condition with UseCooldown goes on cooldown just as a
        /// rolled one does. With instant, the preset is applied at once before ChangeWeather is
        /// also called. Listeners receive OnWeatherChanged only when instant is false.
        /// </summary>
        public void ForceWeatherCondition(EnvironmentWeatherConditionProfile profile, bool instant = true) {
            CurrentWeatherCondition = profile;
            if (CurrentWeatherCondition.UseCooldown) CooldownConditions.Add(new EnvironmentWeatherConditionCooldown {
                ProfileReference = CurrentWeatherCondition,
            });

            if (instant) EnviroSky.instance.InstantWeatherChange(CurrentWeatherCondition.EnviroWeatherPreset);
            EnviroSky.instance.ChangeWeather(CurrentWeatherCondition.EnviroWeatherPreset.Name);
            CurrentConditionDuration = 0;

            IEnvironmentWeatherListener[] weatherListeners = GameObjectUtils.FindObjectsOfType<IEnvironmentWeatherListener>(true).ToArray();
            for (int i = 0; i < weatherListeners.Length; i++) {
                try {
                    if (!instant) weatherListeners[i].OnWeatherChanged(this, CurrentWeatherCondition);
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }
        public void ForceWeatherClimate(EnvironmentWeatherClimateProfile profile) {
            CurrentWeatherClimate = profile;
            CurrentClimateDuration = 0;
        }
        private EnvironmentWeatherClimateProfile ComputeNextClimate() {
            // An override climate always wins, whatever the weights.
            if (CurrentWeatherClimate.FutureClimateOverride) return CurrentWeatherClimate.FutureClimate;

            // Weighted draw: with chances 2, 1 and 1 the total is 4. A roll of 2.5 passes the
            // running total 2 and stops at 3, which picks the second climate.
            float chanceInterval = 0f;
            ClimateProfiles.ForEach(x => chanceInterval += x.WeatherClimateChance);

            float chanceResult = UnityEngine.Random.Range(0f, chanceInterval);
            chanceInterval = 0;
            foreach (var item in ClimateProfiles) {
                chanceInterval += item.WeatherClimateChance;
                if (chanceResult <= chanceInterval) return item;
            }

            Debug.Log("No suitable climate found. This should not happen. Falling back to default");

            // Fallback to default. This should never actually happen
            return ClimateProfiles[0];
        }
        private EnvironmentWeatherConditionProfile ComputeNextWeather(int tries = 0) {
            if (CurrentWeatherCondition.NextConditionOverride) return CurrentWeatherCondition.NextCondition;
            // After six rejected attempts (tries 0 to 5), the climate's first listed condition is
            // returned without cooldown or difficulty checks. The override above is checked first,
            // so it wins even here.
            if (tries > 5) return CurrentWeatherClimate.WeatherConditionProfiles[0].Profile;

            // At the moment, the current condition doesn't matter
            float chanceResult = UnityEngine.Random.Range(0f, 0.99f);
            // The roll lies in 0 to 0.99 and matches the descriptor with chance.x <= roll <
            // chance.y. With ranges 0–0.6 and 0.6–1, a roll of 0.7 picks the second. A gap between
            // ranges makes the lookup fail and costs a try.
            EnviWeatherConditionDescriptor chanceCondition = CurrentWeatherClimate.WeatherConditionProfiles.Find(x => x.chance.x <= chanceResult && chanceResult < x.chance.y);
            if (chanceCondition == null) {
                return ComputeNextWeather(++tries);
            }

            if (CooldownConditions.Any(x => x.ProfileReference == chanceCondition.Profile)) {
                return ComputeNextWeather(++tries);
            }

            // The difficulty property acts as an acceptance probability: 1 always accepts, 0.3
            // accepts about 30% of the time, and 0 almost never accepts.
            if (UnityEngine.Random.Range(0f, 1f) > DifficultySystem.Instance.GetDifficultyProperty(chanceCondition.DifficultyPropConditionChance) + float.Epsilon) {
                return ComputeNextWeather(++tries);
            }

            return chanceCondition.Profile;
        }
        private void UpdateWeather() {
            // Durations advance before the checks, so a duration of 1 means a change on every
            // update.
            CurrentConditionDuration++;
            CurrentClimateDuration++;
            // Walking backwards keeps RemoveAt from skipping entries. With a CooldownDuration of
            // 3, an entry is removed on the fourth update after it was added.
            for (int i = CooldownConditions.Count - 1; i >= 0; i--) {
                CooldownConditions[i].CooldownDays++;
                if (CooldownConditions[i].CooldownDays > CooldownConditions[i].ProfileReference.CooldownDuration) CooldownConditions.RemoveAt(i);
            }

            int weatherConditionProfileDurtion = DefaultWeatherConditionDuration;
            // The duration comes from the climate active before any switch in this call. If the
            // current condition is not listed in that climate, the default is used.
            EnviWeatherConditionDescriptor currentConditionDescriptor = CurrentWeatherClimate.WeatherConditionProfiles.Find(x => x.Profile == CurrentWeatherCondition);
            if (currentConditionDescriptor != null && currentConditionDescriptor.OverrideDuration) {
                weatherConditionProfileDurtion = currentConditionDescriptor.Duration;
            }

            // A climate switch does not replace the condition at once. The current condition stays
            // until its own duration runs out, and the next one is then drawn from the new
            // climate.
            if (CurrentClimateDuration >= (CurrentWeatherClimate.DurationOverride ? CurrentWeatherClimate.DurationMinimum : DefaultWeatherClimateDuration)) {
                CurrentWeatherClimate = ComputeNextClimate();
                CurrentClimateDuration = 0;
            }

            // Compute weather condition
            if (CurrentConditionDuration >= weatherConditionProfileDurtion) {
                CurrentWeatherCondition = ComputeNextWeather();
                if (CurrentWeatherCondition.UseCooldown) CooldownConditions.Add(new EnvironmentWeatherConditionCooldown {
                    ProfileReference = CurrentWeatherCondition,
                });

                EnviroSky.instance.ChangeWeather(CurrentWeatherCondition.EnviroWeatherPreset.Name);
                CurrentConditionDuration = 0;

                IEnvironmentWeatherListener[] weatherListeners = GameObjectUtils.FindObjectsOfType<IEnvironmentWeatherListener>(true).ToArray();
                for (int i = 0; i < weatherListeners.Length; i++) {
                    try {
                        weatherListeners[i].OnWeatherChanged(this, CurrentWeatherCondition);
                    } catch (Exception e) {
                        Debug.LogException(e);
                    }
                }
            }

            // This fires on every update while the aurora stays above the threshold, not only when
            // it first appears.
            if (EnviroSky.instance.auroraSettings.auroraIntensity.Evaluate(EnviroSky.instance.GameTime.solarTime) * EnviroSky.instance.auroraIntensity > 0.25f) {
                IEnvironmentWeatherAuroraListener[] auroraListeners = GameObjectUtils.FindObjectsOfType<IEnvironmentWeatherAuroraListener>(true).ToArray();
                for (int i = 0; i < auroraListeners.Length; i++) {
                    try {
                        auroraListeners[i].OnAuroraVisible(this);
                    } catch (Exception e) {
                        Debug.LogException(e);
                    }
                }
            }
        }

        // Changes to weather occur every hour
        void IEnvironmentTimeListener.OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance) {
            // Pausing stops the minute count, so after unpausing the next update comes when the
            // remaining minutes have passed.
            if (Paused) return;

            minutesSinceUpdate++;
            if (minutesSinceUpdate == 60) {
                UpdateWeather();
                minutesSinceUpdate = 0;
            }
        }

        void IEnvironmentTimeListener.OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance) {
            if (Paused) return;
        }

        void IEnvironmentTimeListener.OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance) {
            if (Paused) return;
        }

        void ISaveable.OnGameLoaded() {
            StartCoroutine(DelayedLoad());
        }
        void ISaveable.OnGameSaving() {
            SaveContainer container = new SaveContainer("environmentWeather");
            // Profiles are saved by name and found by name on load, so a renamed profile will not
            // be restored.
            container.SetEntry("current_climate", CurrentWeatherClimate.WeatherClimateName);
            container.SetEntry("current_condition", CurrentWeatherCondition.WeatherConditionName);
            container.SetEntry("current_climate_duration", CurrentClimateDuration);
            container.SetEntry("current_condition_duration", CurrentConditionDuration);

            SaveManager.Instance.UpdateSave(container);
        }
        private IEnumerator DelayedLoad() {
            // Reading is deferred until five end-of-frame points have passed.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            SaveContainer container = SaveManager.Instance.ReadContainer("environmentWeather");
            if (container != null) {
                EnvironmentWeatherClimateProfile climateProfile = ClimateProfiles.Find(x => x.WeatherClimateName == container.GetEntry<string>("current_climate"));
                // If the saved climate is not found, the current climate and condition stay as
                // they are, but the durations below are still overwritten.
                if (climateProfile != null) {
                    ForceWeatherClimate(climateProfile);
                    // The condition is searched only within the restored climate. It is forced
                    // instantly, so weather listeners are not notified.
                    var weatherConditionProfile = climateProfile.WeatherConditionProfiles.Find(x => x.Profile.WeatherConditionName == container.GetEntry<string>("current_condition"));
                    if (weatherConditionProfile != null) {
                        ForceWeatherCondition(weatherConditionProfile.Profile, true);
                    }
                }

                // Restored after the force calls, because those calls reset both durations to 0.
                CurrentClimateDuration = container.GetEntry<int>("current_climate_duration");
                CurrentConditionDuration = container.GetEntry<int>("current_condition_duration");
            }
        }
    }
}
