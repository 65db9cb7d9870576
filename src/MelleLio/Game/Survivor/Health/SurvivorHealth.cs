/*
 * Simulates one survivor's condition: numeric stats, afflictions with treatments and risks, a 0–1
 * sanity level, fainting and death. The environment's time callbacks drive it: each minute caches
 * difficulty values, ticks stats and reapplies their modifiers, ticks afflictions, counts time
 * spent inside or outside, and adjusts warmth from the felt temperature. Hour and day callbacks
 * tick stats and afflictions, and the day callback also rolls the time counters. Everything reads
 * RuntimeStats, which RefreshSystem builds, so OnEnable runs it before starting the death poll and
 * registering for time. A polling coroutine watches the condition stat and starts the death
 * sequence, and ISaveable handlers write and restore stats, active afflictions, contacted
 * afflictions, treatments and sanity.
 */
using System.Collections;
using System.Collections.Generic;
using Doozy.Engine;
using MelleLio.Engine;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Saves;
using MelleLio.Game.Difficulty;
using MelleLio.Game.Survivor.Effects;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.UI.HUD;
using MelleLio.UI.World.Timelapse;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health
{
    /// <summary>
    /// Needs SurvivorCore and SurvivorEquipment on the same GameObject, because OnEnable fetches
    /// both with GetComponent. The weather and aurora callbacks only pass their wellbeing effect to
    /// OnWellbeingEffect; OnEnable registers only the time listener.
    /// </summary>
    [HideMonoScript]
    [RequireComponent(typeof(SurvivorCore))]
    [RequireComponent(typeof(SurvivorEquipment))]
    public class SurvivorHealth
    : MonoBehaviour
    , IEnvironmentTimeListener
    , IEnvironmentWeatherListener
    , IEnvironmentWeatherAuroraListener
    , ISaveable
    {
        #region INSPECTOR VARIABLES

        /// <summary>
        /// When true, every stat mutator and all three environment callbacks return at once, and
        /// DeathChecker won't start a death. Stat getters and affliction calls still work.
        /// </summary>
        [OnInspectorGUI("DrawTitle")] [SerializeField] private bool isPaused = false;

        /// <summary>
        /// Once death has occurred, Update samples this curve every frame and adds the sample to
        /// the camera height offset.
        /// </summary>
        [SerializeField] private AnimationCurve deathCameraCurve;

        /// <summary>
        /// RefreshSystem turns each Stat in this bundle into one StatRuntime. Its Ids are the keys
        /// that every Stat* method looks up.
        /// </summary>
        [Title("Stats Database")] [SerializeField] [InlineEditor] private StatBundle stats;

        /// <summary>
        /// Death starts when this stat's value drops to 0 or below. When the health-loss difficulty
        /// toggle is off (below 0.1), DeathChecker holds it at 1 instead.
        /// </summary>
        [SerializeField] private Stat statsConditionReference = null;

        /// <summary>
        /// OnMinutePassedWeather changes this stat every minute. OnMinutePassedStats adds frostbite
        /// risk while it is below 0.05.
        /// </summary>
        [SerializeField] private Stat statWarmthReference = null;

        /// <summary>
        /// Per-hour rate used when the felt temperature is 0 or lower. It is scaled by the warmth
        /// difficulty multiplier and applied as a sixtieth each minute.
        /// </summary>
        [SerializeField] [Indent] private float warmthBelowZeroLoss;

        /// <summary>
        /// Per-hour rate used when the felt temperature is above 0. It is applied as a sixtieth
        /// each minute and gets no difficulty scaling.
        /// </summary>
        [SerializeField] [Indent] private float warmthAboveZeroGain;

        /// <summary>
        /// TriggerHealthAction refuses any action missing from this bundle, unless the forceApply
        /// overload is used.
        /// </summary>
        [Title("Actions Database")] [SerializeField] [InlineEditor] private ActionBundle healthActionsDatabase;

        /// <summary>
        /// Fired every minute once the current inside streak passes 120 minutes, by day or by
        /// night.
        /// </summary>
        [SerializeField] private Action timeInsideHealthAction;

        /// <summary>
        /// Fired every minute once the inside streak passes 2880 minutes (48 hours).
        /// timeInsideHealthAction keeps firing alongside it.
        /// </summary>
        [SerializeField] private Action timeInsideLongHealthAction;

        /// <summary>
        /// Fired every minute by day once the outside streak passes 60 minutes.
        /// </summary>
        [SerializeField] private Action timeOutsideDayHealthAction;

        /// <summary>
        /// Fired every minute at night once the outside streak passes 30 minutes.
        /// </summary>
        [SerializeField] private Action timeOutsideNightHealthAction;

        /// <summary>
        /// The list order here fixes the indices that AfflictionNumericId and AfflictionStringId
        /// translate between.
        /// </summary>
        [Title("Afflictions Database")] [SerializeField] [InlineEditor] private AfflictionBundle healthAfflictions;

        /// <summary>
        /// Gets an epsilon of risk per empty clothing slot each minute while warmth is below 0.05.
        /// </summary>
        [SerializeField] private Affliction frostbiteRisk = null;

        /// <summary>
        /// Treatment id toggled on every enabled affliction each minute that the felt temperature
        /// is above 0.
        /// </summary>
        [SerializeField] private string hypothermiaTreatmentPerMinute = null;

        /// <summary>
        /// Locale format shown in the big HUD notification when a visible affliction is enabled.
        /// The cured format below works the same way on cure.
        /// </summary>
        [SerializeField]
        private string stringFormatAfflictionTriggeredLocaleId;

        [SerializeField] private string stringFormatAfflictionCuredLocaleId;

        [Title("Wellbeing States")] [SerializeField] [InlineEditor]
        private WellbeingActionBundle wellbeingDatabase;

        /// <summary>
        /// Added to SanityLevel as a sixtieth each minute and clamped to 0–1. For example, 0.06 per
        /// hour adds 0.001 per minute.
        /// </summary>
        [SerializeField] private float wellbeingRestorePerHour;

        /// <summary>
        /// OnWellbeingEffect formats this with an empty argument, trims trailing spaces and puts
        /// the rounded percentage in front.
        /// </summary>
        [SerializeField]
        private string stringFormatWellbeingModifiedLocaleId;

        /// <summary>
        /// The four day/night, outside/inside keys below are each bumped once for every full 60
        /// minutes of an uninterrupted inside or outside streak.
        /// </summary>
        [Title("Tracking Settings")] [SerializeField]
        private string sessionTrackingOnDayOutside;

        [SerializeField] private string sessionTrackingOnDayInside;

        [SerializeField] private string sessionTrackingOnNightOutside;

        [SerializeField] private string sessionTrackingOnNightInside;

        /// <summary>
        /// Bumped each time a visible affliction is cured.
        /// </summary>
        [Space] [SerializeField] private string sessionTrackingOnAfflictionCurred;

        /// <summary>
        /// Bumped only when a wellbeing effect takes sanity from 0.25 or above to below 0.25.
        /// </summary>
        [SerializeField] private string sessionTrackingOnInsanityReached;

        /// <summary>
        /// Set, not added, to the environment's gameplay day count at each day rollover.
        /// </summary>
        [SerializeField] private string sessionTrackingOnDaySurvived;

        /// <summary>
        /// Bumped for every full streak hour that passes while IsResting is true.
        /// </summary>
        [SerializeField] private string sessionTrackingOnHourSlept;

        /// <summary>
        /// The difficulty property keys below are read every minute into the DifficultyCached*
        /// properties. Wellbeing effects are ignored while the wellbeing value is below 0.1.
        /// </summary>
        [Title("Difficulty Settings")] [SerializeField]
        private string difficultyPropWellbeingToggle;

        /// <summary>
        /// A cached value above 0.1 makes OnDeath delete the session's save file.
        /// </summary>
        [SerializeField] private string difficultyPropPermadeathToggle;

        /// <summary>
        /// A cached value below 0.1 makes DeathChecker hold the condition stat at 1 and clear its
        /// modifiers.
        /// </summary>
        [SerializeField] private string difficultyPropStatsHealthLossToggle;

        /// <summary>
        /// Its value is cached as DifficultyCachedLossHungerMultiplier.
        /// </summary>
        [SerializeField] private string difficultyPropStatsLossMultiplier;

        [SerializeField] private string difficultyPropStatsLossThirstMultiplier = "general_thirstdepletion";

        /// <summary>
        /// Multiplies only the below-zero warmth loss in OnMinutePassedWeather.
        /// </summary>
        [SerializeField] private string difficultyPropWarmthLossMultiplier;

        /// <summary>
        /// After this many day rollovers, TimeDaysSinceReset returns to 0 and the four minute
        /// counters return to 1.
        /// </summary>
        [SerializeField] private int timeResetDayInterval = 7;

        /// <summary>
        /// Added to "health" as a sixtieth each minute. With the default of 1, each minute adds
        /// about 0.0167.
        /// </summary>
        [SerializeField] private float healthRegenPerHour = 1f;

        #endregion

        #region INSPECTOR PROPERTIES

        public StatBundle Stats
        {
            get { return stats; }
        }

        public bool IsPaused
        {
            get { return isPaused; }
        }

        public ActionBundle HealthActionsDatabase
        {
            get { return healthActionsDatabase; }
        }

        public AfflictionBundle HealthAfflictions
        {
            get { return healthAfflictions; }
        }

        #endregion

        #region INTERNAL PROPERTIES

        /// <summary>
        /// The tutorial ids below are requested every minute while their stat or sanity is under
        /// its threshold. Hunger and thirst share tutorialStats.
        /// </summary>
        [Title("Tutorial Settings")] [SerializeField]
        private string tutorialHealth = "tut_health";

        [SerializeField] private string tutorialEnergy = "tut_energy";

        [SerializeField] private string tutorialWarmth = "tut_warmth";

        [SerializeField] private string tutorialStats = "tut_stats";

        [SerializeField] private string tutorialSanity = "tut_sanity";

        /// <summary>
        /// Found with FindObjectOfType on enable, while time registration goes through
        /// EnvironmentCore.Instance.
        /// </summary>
        public EnvironmentCore EnviCoreInstance { get; protected set; }

        /// <summary>
        /// Fetched lazily from EnviCoreInstance on the first minute tick that isn't paused.
        /// GetFeelsLikeTemperature needs it.
        /// </summary>
        public EnvironmentModuleTemperature EnviTempInstance { get; protected set; }

        public SurvivorCore SurvivorCoreInstance { get; protected set; }

        public SurvivorEquipment SurvivorEquipmentInstance { get; protected set; }

        /// <summary>
        /// Rebuilt by RefreshSystem, one entry per Stat in the bundle. Lookups by id return the
        /// first entry whose Data.Id matches.
        /// </summary>
        [Title("Debug Stats")] [ShowInInspector] [HideInEditorMode] [ReadOnly]
        public List<StatRuntime> RuntimeStats { get; set; }

        /// <summary>
        /// Modifier bundles, reapplied from scratch every minute after StatsResetModifiers. Timed
        /// bundles are dropped once they expire. RefreshSystem replaces the list with an empty one.
        /// </summary>
        [ShowInInspector] [HideInEditorMode] [ReadOnly]
        public List<StatModifierBundle> RuntimeStatModifiers { get; set; }

        /// <summary>
        /// Can hold inactive entries that AfflictionAddRisk created. EnabledAfflictions filters
        /// down to the active ones.
        /// </summary>
        [Title("Debug Afflictions")] [ShowInInspector] [HideInEditorMode] [ReadOnly]
        public List<AfflictionRuntime> RuntimeAfflictions { get; set; }

        /// <summary>
        /// Each affliction ever enabled, added in AfflictionEnable. Together with
        /// Affliction.OnlyOnce it stops such afflictions being enabled again, and it is saved as a
        /// list of ids.
        /// </summary>
        public List<Affliction> ContactedAfflictions { get; set; }

        /// <summary>
        /// Treatment ids, each kept once by TreatmentLog and saved and loaded whole.
        /// </summary>
        public List<string> ContactedAfflictionsTreatmets { get; set; }

        /// <summary>
        /// Starts at 0.72 in RefreshSystem and is clamped to 0–1 wherever it changes, except when
        /// it is loaded from a save.
        /// </summary>
        [Title("Debug Afflictions")] [ShowInInspector] [HideInEditorMode] [ReadOnly]
        public float SanityLevel { get; set; }

        /// <summary>
        /// These default to 0 or 1 until the first unpaused minute tick overwrites them.
        /// RefreshSystem performs such a tick straight away.
        /// </summary>
        public float DifficultyCachedWellbeingToggle { get; private set; }

        public float DifficultyCachedPermadeathToggle { get; private set; }

        public float DifficultyCachedHealthLossToggle { get; private set; } = 1f;

        public float DifficultyCachedLossHungerMultiplier { get; private set; } = 1f;

        public float DifficultyCachedLossThirstMultiplier { get; private set; } = 1f;

        public float DifficultyCachedWarmthLossMultiplier { get; private set; } = 1f;

        /// <summary>
        /// Day rollovers since the last counter reset; it wraps at timeResetDayInterval.
        /// </summary>
        public int TimeDaysSinceReset { get; set; }

        /// <summary>
        /// These four lifetime minute counters each gain one per minute in their bucket. Every
        /// timeResetDayInterval days they are set back to 1.
        /// </summary>
        public int MinutesPassedOutsideDay { get; set; }

        public int MinutesPassedOutsideNight { get; set; }

        public int MinutesPassedInsideDay { get; set; }

        public int MinutesPassedInsideNight { get; set; }

        /// <summary>
        /// While true, each full streak hour also logs resting-hour treatments and the hour-slept
        /// tracking.
        /// </summary>
        public bool IsResting { get; set; }

        /// <summary>
        /// Treated as a count of inside volumes: 0 means outside. OnMinutePassedTime clamps
        /// negatives to 0 before the weather step reads it in the same tick.
        /// </summary>
        public int IsInsideVolumes { get; set; }

        /// <summary>
        /// Consecutive-minute streaks. Each minute spent in one place resets the other streak to 0.
        /// </summary>
        private int MinutesInside { get; set; }

        private int MinutesOutside { get; set; }

        private StatModifierBundle weatherStatModifier { get; set; }

        public string DifficultyPropStatsHealthLossToggle
        {
            get { return difficultyPropStatsHealthLossToggle; }
            set { difficultyPropStatsHealthLossToggle = value; }
        }

        public string DifficultyPropStatsLossMultiplier
        {
            get { return difficultyPropStatsLossMultiplier; }
            set { difficultyPropStatsLossMultiplier = value; }
        }

        /// <summary>
        /// True only for the length of FaintRoutine.
        /// </summary>
        public bool IsFainted { get; private set; }
        /// <summary>
        /// Non-null while fainting, so repeated Faint calls during a faint do nothing.
        /// </summary>
        private Coroutine FaintingRoutine { get; set; }

        /// <summary>
        /// Set on the first death and never cleared in this class, so OnDeath starts at most once
        /// per component.
        /// </summary>
        private Coroutine DeathRoutine { get; set; }
        /// <summary>
        /// DeathOccured and DeathAnimTime drive the camera drop in Update.
        /// </summary>
        private float DeathAnimTime { get; set; }
        private bool DeathOccured { get; set; }

        /// <summary>
        /// Consecutive minutes with energy below 0.01. Any minute at or above that resets it to 0.
        /// </summary>
        private int MinutesSinceNoEnergy { get; set; }

        /// <summary>
        /// Blocks OnWellbeingEffect only; the per-minute sanity restore still runs.
        /// </summary>
        public bool SanityPaused { get; set; }

        public string StringFormatWellbeingModifiedLocaleId
        {
            get { return stringFormatWellbeingModifiedLocaleId; }
            set { stringFormatWellbeingModifiedLocaleId = value; }
        }

        /// <summary>
        /// These two flags gate only the HUD notifications. State changes and tracking still
        /// happen.
        /// </summary>
        public bool logAfflictions { get; set; } = true;

        public bool logSanity { get; set; } = true;

        /// <summary>
        /// Goes up by one for each newly contacted affliction or newly logged treatment. Loading
        /// restores its pre-load value.
        /// </summary>
        public int AfflictionNewPings { get; set; }

        /// <summary>
        /// Cached result of the last GetFeelsLikeTemperature call.
        /// </summary>
        public float FeelsLikeTemperature { get; private set; }

        #endregion

        #region UNITY BEHAVIOUR

        /// <summary>
        /// Component references and lists are created only if missing, but RefreshSystem runs on
        /// every enable, so re-enabling discards stats, modifiers and afflictions.
        /// </summary>
        protected void OnEnable()
        {
            if (EnviCoreInstance == null)
            {
                EnviCoreInstance = FindObjectOfType<EnvironmentCore>();
            }

            if (SurvivorCoreInstance == null)
            {
                SurvivorCoreInstance = GetComponent<SurvivorCore>();
            }

            if (SurvivorEquipmentInstance == null)
            {
                SurvivorEquipmentInstance = GetComponent<SurvivorEquipment>();
            }

            if (ContactedAfflictions == null)
            {
                ContactedAfflictions = new List<Affliction>();
            }

            if (ContactedAfflictionsTreatmets == null)
            {
                ContactedAfflictionsTreatmets = new List<string>();
            }

            // RuntimeStats must exist before DeathChecker polls it and before time callbacks
            // arrive.
            RefreshSystem();

            // Each enable starts a new poll. The previous poll stopped because its loop checks
            // enabled.
            StartCoroutine(DeathChecker());

            EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
        }

        private void OnDisable()
        {
            // The environment may already be destroyed during teardown, hence the Unity null
            // check.
            if (EnvironmentCore.Instance)
            {
                EnvironmentCore.Instance.DeregisterTimeListener(this);
            }
        }

        /// <summary>
        /// DeathAnimTime advances 0.77 per scaled second, so covering curve time 0 to 1 takes about
        /// 1.3 seconds. Each sample is added to the offset, so the offset accumulates rather than
        /// following the curve.
        /// </summary>
        private void Update()
        {
            if (DeathOccured)
            {
                SurvivorCoreInstance.ActualCameraHeightOffset += deathCameraCurve.Evaluate(DeathAnimTime);
                DeathAnimTime += 0.77f * Time.deltaTime;
            }
        }

        #endregion

        #region STATS HANDLING

        /// <summary>
        /// Calls the minute, hour and day handlers once with a null core. The null-guarded time and
        /// weather steps skip, while difficulty caching, stat and affliction ticks still run. When
        /// paused, all three handlers return at once.
        /// </summary>
        public void RefreshSystem()
        {
            RuntimeStatModifiers = new List<StatModifierBundle>();

            if (RuntimeAfflictions == null)
            {
                RuntimeAfflictions = new List<AfflictionRuntime>();
            }
            else
            {
                RuntimeAfflictions.Clear();
            }

            if (RuntimeStats == null)
            {
                RuntimeStats = new List<StatRuntime>();
            }
            else
            {
                RuntimeStats.Clear();
            }

            // One runtime per descriptor, each given this component as its owner.
            Stats.Contents.ForEach(delegate(Stat x) { RuntimeStats.Add(new StatRuntime(x, this)); });

            StatsResetEverything();

            SanityLevel = 0.72f;

            OnEnvironmentMinutePassed(null);
            OnEnvironmentHourPassed(null);
            OnEnvironmentDayPassed(null);
        }

        public void Pause()
        {
            isPaused = true;
        }

        public void UnPause()
        {
            isPaused = false;
        }

        /// <summary>
        /// The id lookup is a linear search of RuntimeStats. An unknown id logs a warning and
        /// changes nothing, and a pause drops the call silently. The other Stat*Value mutators
        /// below follow this same pattern and forward to the matching StatRuntime method.
        /// </summary>
        public void StatAddValue(string id, float value, bool skipModifiers = false)
        {
            if (IsPaused)
            {
                return;
            }

            StatRuntime runtimeStat = RuntimeStats.Find(delegate(StatRuntime x) { return x.Data.Id == id; });

            if (runtimeStat != null)
            {
                runtimeStat.AddValue(value, skipModifiers);
            }
            else
            {
                Debug.LogWarning("Health Stat ID not found: " + id + ", value not added.");
            }
        }

        public void StatSetValue(string id, float value)
        {
            if (IsPaused)
            {
                return;
            }

            StatRuntime runtimeStat = RuntimeStats.Find(delegate(StatRuntime x) { return x.Data.Id == id; });

            if (runtimeStat != null)
            {
                runtimeStat.SetValue(value);
            }
            else
            {
                Debug.LogWarning("Health Stat ID not found: " + id + ", value not added.");
            }
        }

        public void StatAddMinCapValue(string id, float value)
        {
            if (IsPaused)
            {
                return;
            }

            StatRuntime runtimeStat = RuntimeStats.Find(delegate(StatRuntime x) { return x.Data.Id == id; });

            if (runtimeStat != null)
            {
                runtimeStat.AddMinCap(value);
            }
            else
            {
                Debug.LogWarning("Health Stat ID not found: " + id + ", value not added.");
            }
        }

        public void StatAddMaxCapValue(string id, float value)
        {
            if (IsPaused)
            {
                return;
            }

            StatRuntime runtimeStat = RuntimeStats.Find(delegate(StatRuntime x) { return x.Data.Id == id; });

            if (runtimeStat != null)
            {
                runtimeStat.AddMaxCap(value);
            }
            else
            {
                Debug.LogWarning("Health Stat ID not found: " + id + ", value not added.");
            }
        }

        public void StatAddGainValue(string id, float value)
        {
            if (IsPaused)
            {
                return;
            }

            StatRuntime runtimeStat = RuntimeStats.Find(delegate(StatRuntime x) { return x.Data.Id == id; });

            if (runtimeStat != null)
            {
                runtimeStat.AddGainValue(value);
            }
            else
            {
                Debug.LogWarning("Health Stat ID not found: " + id + ", value not added.");
            }
        }

        public void StatAddGainMultiplierValue(string id, float value)
        {
            if (IsPaused)
            {
                return;
            }

            StatRuntime runtimeStat = RuntimeStats.Find(delegate(StatRuntime x) { return x.Data.Id == id; });

            if (runtimeStat != null)
            {
                runtimeStat.AddGainMultiplier(value);
            }
            else
            {
                Debug.LogWarning("Health Stat ID not found: " + id + ", value not added.");
            }
        }

        public void StatAddLossMultiplierValue(string id, float value)
        {
            if (IsPaused)
            {
                return;
            }

            StatRuntime runtimeStat = RuntimeStats.Find(delegate(StatRuntime x) { return x.Data.Id == id; });

            if (runtimeStat != null)
            {
                runtimeStat.AddLossMultiplier(value);
            }
            else
            {
                Debug.LogWarning("Health Stat ID not found: " + id + ", value not added.");
            }
        }

        /// <summary>
        /// Unlike the mutators, the getters have no pause guard and no null check. For an unknown
        /// id Find returns null and the property access throws.
        /// </summary>
        public float StatGetValue(string id)
        {
            return RuntimeStats.Find(delegate(StatRuntime x) { return x.Data.Id == id; }).CurrentValue;
        }

        public float StatGetMinCapValue(string id)
        {
            return RuntimeStats.Find(delegate(StatRuntime x) { return x.Data.Id == id; }).CurrentMinCapValue;
        }

        public float StatGetMaxCapValue(string id)
        {
            return RuntimeStats.Find(delegate(StatRuntime x) { return x.Data.Id == id; }).CurrentMaxCapValue;
        }

        public float StatGetGainValue(string id)
        {
            return RuntimeStats.Find(delegate(StatRuntime x) { return x.Data.Id == id; }).CurrentValueGain;
        }

        public float StatGetGainMultiplierValue(string id)
        {
            return RuntimeStats.Find(delegate(StatRuntime x) { return x.Data.Id == id; }).CurrentValueGainMultiplier;
        }

        public float StatGetLossMultiplierValue(string id)
        {
            return RuntimeStats.Find(delegate(StatRuntime x) { return x.Data.Id == id; }).CurrentValueLossMultiplier;
        }

        /// <summary>
        /// Modifiers are cleared before values are reset.
        /// </summary>
        public void StatsResetEverything()
        {
            StatsResetModifiers();
            StatsResetValues();
        }

        /// <summary>
        /// OnMinutePassedStats calls this every minute before reapplying RuntimeStatModifiers, so
        /// modifiers last only as long as their bundle stays in the list.
        /// </summary>
        public void StatsResetModifiers()
        {
            RuntimeStats.ForEach(delegate(StatRuntime x) { x.ResetModifiers(); });
        }

        public void StatsResetValues()
        {
            RuntimeStats.ForEach(delegate(StatRuntime x) { x.ResetValues(); });
        }

        /// <summary>
        /// Reads the descriptor from the Stats bundle, not from RuntimeStats. An unknown id throws
        /// on the null result.
        /// </summary>
        public string StatGetName(string id)
        {
            return LocalizationManager.GetString(Stats.Contents.Find(delegate(Stat x) { return x.Id == id; })
                .NameStringLocaleId);
        }

        #endregion

        #region WELLBEING HANDLING

        /// <summary>
        /// Sanity changes before the rounding check, so an effect under half a percent still
        /// applies but shows no notification and records no tracking. For example, sanity 0.30 with
        /// value -0.10 gives 0.20 and valueTemp -10. That plays the sanity effect (-10 &lt; -2 and
        /// 0.20 ≤ 0.75), shows "-10 …" and records insanity, because sanity crossed below 0.25.
        /// </summary>
        public void OnWellbeingEffect(WellbeingAction wellbeingEffect)
        {
            if (DifficultyCachedWellbeingToggle < 0.1 || SanityPaused)
            {
                return;
            }

            if (wellbeingEffect == null)
            {
                return;
            }

            bool lowBefore = SanityLevel < 0.25f;

            SanityLevel = Mathf.Clamp01(SanityLevel + wellbeingEffect.Value);

            bool lowAfter = SanityLevel < 0.25f;

            int valueTemp = Mathf.RoundToInt(wellbeingEffect.Value * 100);

            if (valueTemp == 0)
            {
                return;
            }

            if (valueTemp < -2 && SanityLevel <= 0.75)
            {
                GetComponent<SurvivorEffects>().PlayEffect("eff_effector_sanity");
            }

            string numberValues = valueTemp.ToString();
            string nameText = LocalizationManager.GetString(wellbeingEffect.NameLocaleStringId);
            // The format is filled with an empty string, so only its own text remains, with
            // trailing spaces trimmed after the signed number.
            string modifierText = numberValues + " " +
                                  string.Format(LocalizationManager.GetString(StringFormatWellbeingModifiedLocaleId),
                                      "").TrimEnd(' ');

            if (logSanity)
            {
                UIHUDNotificationQueue.Instance.AddNotification(modifierText, nameText);
            }

            if (lowAfter && !lowBefore)
            {
                SessionManager.Instance.StatsAddValue(sessionTrackingOnInsanityReached);
            }
        }

        #endregion

        #region AFFLICTION HANDLING

        /// <summary>
        /// An affliction that is already active is only reinitialised and returns early: no
        /// contact, ping or tracking. Otherwise it is enabled, ticks once, and the stats are
        /// rebuilt.
        /// </summary>
        public void AfflictionEnable(string id)
        {
            Affliction descriptor = HealthAfflictions.Contents.Find(delegate(Affliction x) { return x.Id == id; });

            if (descriptor == null)
            {
                Debug.LogError("Trying to enable affliction that does not exist " + id);
                return;
            }

            if (descriptor.OnlyOnce && ContactedAfflictions.Contains(descriptor))
            {
                return;
            }

            AfflictionRuntime affliction = RuntimeAfflictions.Find(delegate(AfflictionRuntime x)
            {
                return x.Data.Id == id;
            });

            if (affliction == null)
            {
                // Runtimes are created on demand and kept in RuntimeAfflictions. AfflictionAddRisk
                // may have created an inactive one earlier, which is reused here.
                affliction = new AfflictionRuntime(descriptor);
                RuntimeAfflictions.Add(affliction);
            }

            if (affliction.Active)
            {
                affliction.AfflictionReinitialize();
                return;
            }

            affliction.AfflictionEnable(this);

            affliction.OnEnvironmentMinutePassed(null);

            // This rebuilds stat modifiers so the new affliction takes effect at once. It also
            // runs the per-minute regen, frostbite and no-energy logic one extra time.
            OnMinutePassedStats(null);

            if (!ContactedAfflictions.Contains(affliction.Data))
            {
                ContactedAfflictions.Add(affliction.Data);
                AfflictionNewPings += 1;
            }

            if (affliction.Data.SessionTrackingOnEnable != string.Empty)
            {
                SessionManager.Instance.StatsAddValue(affliction.Data.SessionTrackingOnEnable);
            }
        }

        /// <summary>
        /// Acts only on an existing, active runtime. Removing it before re-ticking the remaining
        /// afflictions and stats drops its modifiers at once.
        /// </summary>
        public void AfflictionDisable(string id)
        {
            if (HealthAfflictions.Contents.Find(delegate(Affliction x) { return x.Id == id; }) == null)
            {
                Debug.LogError("Trying to enable affliction that does not exist");
                return;
            }

            AfflictionRuntime affliction = RuntimeAfflictions.Find(delegate(AfflictionRuntime x)
            {
                return x.Data.Id == id;
            });

            if (affliction != null)
            {
                if (affliction.Active)
                {
                    affliction.AfflictionDisable();

                    RuntimeAfflictions.Remove(affliction);

                    OnMinutePassedAffliction(null);
                    OnMinutePassedStats(null);

                    if (affliction.Data.SessionTrackingOnCure != string.Empty)
                    {
                        SessionManager.Instance.StatsAddValue(affliction.Data.SessionTrackingOnCure);
                    }
                }
            }
        }

        /// <summary>
        /// Reinitialises an active affliction in place and re-ticks afflictions and stats. Inactive
        /// or missing runtimes are left alone.
        /// </summary>
        public void AfflictionReset(string id)
        {
            if (HealthAfflictions.Contents.Find(delegate(Affliction x) { return x.Id == id; }) == null)
            {
                Debug.LogError("Trying to enable affliction that does not exist");
                return;
            }

            AfflictionRuntime affliction = RuntimeAfflictions.Find(delegate(AfflictionRuntime x)
            {
                return x.Data.Id == id;
            });

            if (affliction != null)
            {
                if (affliction.Active)
                {
                    affliction.AfflictionReinitialize();

                    OnMinutePassedAffliction(null);
                    OnMinutePassedStats(null);
                }
            }
        }

        /// <summary>
        /// A risk is blocked while its final affliction, or any affliction in its discard list, is
        /// enabled. Otherwise an inactive risk is enabled first, unless onlyIfActive is set, in
        /// which case the call stops. Unlike AfflictionEnable, this never checks OnlyOnce or
        /// records a contact, and its enable tracking is bumped on every call that adds risk.
        /// </summary>
        public void AfflictionAddRisk(string id, float value, bool onlyIfActive = false)
        {
            Affliction descriptor = HealthAfflictions.Contents.Find(delegate(Affliction x)
            {
                return x.Id == id;
            });

            if (descriptor == null)
            {
                Debug.LogError("Trying to enable affliction that does not exist " + id);
                return;
            }

            AfflictionRuntime affliction = RuntimeAfflictions.Find(delegate(AfflictionRuntime x)
            {
                return x.Data.Id == id;
            });

            if (affliction == null)
            {
                // With onlyIfActive set, this entry stays in the list inactive even when the call
                // goes on to return.
                affliction = new AfflictionRuntime(descriptor);
                RuntimeAfflictions.Add(affliction);
            }

            if (EnabledAfflictions()
                .Find(delegate(AfflictionRuntime x)
                {
                    return x.Data == affliction.Data.FinalAffliction ||
                        affliction.Data.RiskDiscardAfflictions.Contains(x.Data);
                }) == null)
            {
                if (!affliction.Active && !onlyIfActive)
                {
                    affliction.AfflictionEnable(this);
                    OnMinutePassedAffliction(null);
                    OnMinutePassedStats(null);
                }
                else if (!affliction.Active & onlyIfActive)
                {
                    return;
                }

                affliction.IncreaseRisk(value);

                if (affliction.Data.SessionTrackingOnEnable != string.Empty)
                {
                    SessionManager.Instance.StatsAddValue(affliction.Data.SessionTrackingOnEnable);
                }
            }
        }

        #endregion

        #region TREATMENT HANDLING

        /// <summary>
        /// Each enabled affliction receives the item id once. EnabledAfflictions returns a new
        /// list, so afflictions that remove themselves meanwhile don't disturb the loop.
        /// </summary>
        public void TreatmentLogConsumable(string itemId, int itemCount = 1)
        {
            EnabledAfflictions().ForEach(delegate(AfflictionRuntime x) { x.TreatmentApplyItem(itemId); });
        }

        /// <summary>
        /// Each enabled affliction receives the time kind once per call.
        /// </summary>
        public void TreatmentLogTime(AfflictionTreatment.TreatmentTimeType timeKind, int timeCount)
        {
            EnabledAfflictions().ForEach(delegate(AfflictionRuntime x) { x.TreatmentApplyTime(timeKind); });
        }

        public void TreatmentToggle(string treatmentId)
        {
            EnabledAfflictions().ForEach(delegate(AfflictionRuntime x) { x.TreatmentApplyToggle(treatmentId); });
        }

        /// <summary>
        /// Only the first log of an id adds an entry and a ping.
        /// </summary>
        public void TreatmentLog(string treatmentId)
        {
            if (ContactedAfflictionsTreatmets.Contains(treatmentId))
            {
                return;
            }

            ContactedAfflictionsTreatmets.Add(treatmentId);
            AfflictionNewPings += 1;
        }

        #endregion

        #region HELPER METHODS

        /// <summary>
        /// FindAll builds a fresh list on each call, so callers may loop over it while
        /// RuntimeAfflictions changes.
        /// </summary>
        public List<AfflictionRuntime> EnabledAfflictions()
        {
            return RuntimeAfflictions.FindAll(delegate(AfflictionRuntime x) { return x.Active; });
        }

        public bool AfflictionEnabled(Affliction afflictionRef)
        {
            return EnabledAfflictions().Find(delegate(AfflictionRuntime x) { return x.Data == afflictionRef; }) != null;
        }

        /// <summary>
        /// Returns -1 when the id is not in the bundle.
        /// </summary>
        public int AfflictionNumericId(string id)
        {
            for (int i = 0; i < HealthAfflictions.Contents.Count; i++)
            {
                if (HealthAfflictions.Contents[i].Id == id)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Any index outside the bundle, such as -1 from AfflictionNumericId, returns an empty
        /// string through the catch.
        /// </summary>
        public string AfflictionStringId(int id)
        {
            try
            {
                return HealthAfflictions.Contents[id].Id;
            }
            catch
            {
                return string.Empty;
            }
        }

        #endregion

        #region ACTION HANDLING

        /// <summary>
        /// Null actions are ignored. Actions outside the database log a warning and are not
        /// applied.
        /// </summary>
        public void TriggerHealthAction(Action action)
        {
            if (action == null)
            {
                return;
            }

            if (!HealthActionsDatabase.Contents.Contains(action))
            {
                Debug.LogWarning("Trying to trigger action that is not present in action database");
                return;
            }

            action.ApplyTo(this);
        }

        /// <summary>
        /// Same checks as the overload above, except forceApply skips the database check.
        /// timeDivider is passed through to ApplyTo.
        /// </summary>
        public void TriggerHealthAction(Action action, float timeDivider, bool forceApply = false)
        {
            if (action == null)
            {
                return;
            }

            if (!forceApply && !HealthActionsDatabase.Contents.Contains(action))
            {
                Debug.LogWarning("Trying to trigger action that is not present in action database");
                return;
            }

            action.ApplyTo(this, timeDivider);
        }

        #endregion

        #region USER INTERFACE HANDLING

        /// <summary>
        /// UiHidden afflictions skip everything, including the tutorial request. When logging is
        /// on, risk-kind afflictions use the second colour and every other kind the first.
        /// </summary>
        public void OnAfflictionEnabled(Affliction afflictionDescriptor)
        {
            if (afflictionDescriptor.UiHidden)
            {
                return;
            }

            TutorialWindow.RequestTutorial("tut_afflictions");

            Debug.Log("Enabled affid " + afflictionDescriptor.Id);

            Color colorGeneral = new Color(0.75f, 0.3f, 0.3f);
            Color colorContextRisk = new Color(0.74f, 0.48f, 0.2f);

            if (logAfflictions)
            {
                string nameText = LocalizationManager.GetString(afflictionDescriptor.UiNameStringLocaleId);
                string modifierText = LocalizationManager.GetString(stringFormatAfflictionTriggeredLocaleId);

                UIHUDNotificationBig.Instance.AddNotification(nameText, modifierText, afflictionDescriptor.Icon,
                    afflictionDescriptor.Kind == Affliction.afflictionType.risk ? colorContextRisk : colorGeneral);
            }
        }

        public void OnAfflictionCuring(Affliction afflictionDescriptor)
        {
        }

        /// <summary>
        /// UiHidden afflictions also skip the cure tracking, not just the notification.
        /// </summary>
        public void OnAfflictionCured(Affliction afflictionDescriptor)
        {
            if (afflictionDescriptor.UiHidden)
            {
                return;
            }

            Color colorGeneral = new Color(0.75f, 0.3f, 0.3f);
            Color colorContextRisk = new Color(0.74f, 0.48f, 0.2f);

            if (logAfflictions)
            {
                string nameText = LocalizationManager.GetString(afflictionDescriptor.UiNameStringLocaleId);
                string modifierText = LocalizationManager.GetString(stringFormatAfflictionCuredLocaleId);

                UIHUDNotificationBig.Instance.AddNotification(nameText, modifierText, afflictionDescriptor.Icon,
                    afflictionDescriptor.Kind == Affliction.afflictionType.risk ? colorContextRisk : colorGeneral);
            }

            SessionManager.Instance.StatsAddValue(sessionTrackingOnAfflictionCurred);
        }

        #endregion

        #region DEATH HANDLING

        /// <summary>
        /// The WaitForSeconds calls run on scaled time, so while a faint has Time.timeScale at 0
        /// this sequence pauses until the faint ends. Total run time is about 3 seconds: HUD
        /// hidden, a 1 s wait, fade shown, a 2 s wait, optional permadeath delete, death event,
        /// fade hidden.
        /// </summary>
        public IEnumerator OnDeath()
        {
            HandleDeathTracking();

            SurvivorCoreInstance.Pause(true);

            GetComponent<SurvivorEffects>().PlayEffect("eff_post_death");

            DeathAnimTime = 0;
            DeathOccured = true;

            GameEventMessage.SendEvent("UIGlobals_OnHideHud");
            GameEventMessage.SendEvent("UIGlobals_OnHideCrosshair");

            yield return new WaitForSeconds(1);

            FadeCanvas.Instance.Show(false);

            yield return new WaitForSeconds(2);

            if (DifficultyCachedPermadeathToggle > 0.1f)
            {
                SaveManager.Instance.SaveFileDeleteBySession();
            }

            GameEventMessage.SendEvent("UIGlobals_OnDeath");

            FadeCanvas.Instance.Hide(false);
        }

        /// <summary>
        /// Polls every 0.3 scaled seconds until the component is disabled, so it doesn't poll while
        /// time is frozen.
        /// </summary>
        public IEnumerator DeathChecker()
        {
            while (enabled)
            {
                yield return new WaitForSeconds(0.3f);

                if (DifficultyCachedHealthLossToggle < 0.1f)
                {
                    // The modifiers are reset directly, but StatSetValue below does nothing while
                    // paused.
                    RuntimeStats.Find(delegate(StatRuntime x) { return x.Data == statsConditionReference; })
                        .ResetModifiers();
                    StatSetValue(statsConditionReference.Id, 1);
                }

                // The DeathRoutine guard keeps later polls from starting a second death sequence.
                if (StatGetValue(statsConditionReference.Id) <= 0f && !IsPaused && DeathRoutine == null)
                {
                    DeathRoutine = StartCoroutine(OnDeath());
                }
            }
        }

        #endregion

        #region CHEAT METHODS

        /// <summary>
        /// After a 2 second delay, spreads value over the given seconds frame by frame. For
        /// example, value 0.5 over 10 s adds 0.05 per second. With seconds 0 or less, nothing is
        /// added.
        /// </summary>
        public void RestoreHealth(float value, float seconds)
        {
            StartCoroutine(RestoreHealthRoutine(value, seconds));
        }

        private IEnumerator RestoreHealthRoutine(float value, float seconds)
        {
            yield return new WaitForSeconds(2);

            float elapsedTime = 0;

            while (elapsedTime < seconds)
            {
                yield return new WaitForEndOfFrame();
                // Goes through StatAddValue, so frames that fall during a pause add nothing while
                // the elapsed time keeps counting.
                StatAddValue("health", value / seconds * Time.deltaTime);
                elapsedTime += Time.deltaTime;
            }
        }

        [Button]
        public void Faint()
        {
            if (FaintingRoutine != null)
            {
                return;
            }

            // The integer Random.Range excludes its maximum, so a faint lasts 55 to 64 minutes.
            FaintingRoutine = StartCoroutine(FaintRoutine(60 + Random.Range(-5, 5)));
        }

        /// <summary>
        /// Game time is frozen while in-game time is advanced in 3 minute steps every 3/(60/3) =
        /// 0.15 real seconds, so one in-game hour takes 3 real seconds. Steps are whole 3 minute
        /// blocks, so 64 minutes rounds up to 66.
        /// </summary>
        private IEnumerator FaintRoutine(int minutes)
        {
            int timeStepMinutes = 3;
            float timeHourDuration = 3f;
            int totalMinutesPassed = 0;

            Time.timeScale = 0;

            UITimelapseFaint.Instance.Show();
            UITimelapseFaint.Instance.Refresh();

            IsFainted = true;

            while (totalMinutesPassed < minutes)
            {
                yield return new WaitForSecondsRealtime(timeHourDuration / (60 / timeStepMinutes));

                EnviCoreInstance.AdvanceTime(0, timeStepMinutes, true);

                totalMinutesPassed += timeStepMinutes;

                UITimelapseFaint.Instance.Refresh();
            }

            UITimelapseFaint.Instance.Hide();

            IsFainted = false;
            FaintingRoutine = null;

            // Time scale is restored to 1 whatever it was before the faint.
            Time.timeScale = 1;

            // Putting energy back above 0.01 lets the next minute tick reset MinutesSinceNoEnergy,
            // so the faint doesn't fire again at once. StatSetValue ignores this while paused.
            StatSetValue("energy", 0.35f);
        }

        private void HandleDeathTracking()
        {
            if (EnabledAfflictions().Find(x => x.Data.Id == "alcohol_poisoning") != null)
            {
                SessionManager.Instance.StatsAddValue("health_afflictions_triggered_alcoholpoisoning_died");
            }
        }

        #endregion

        #region IENVIRONMENTTIMELISTENER IMPLEMENTATION

        /// <summary>
        /// The order matters. Difficulty values are cached first, so the stat, death and warmth
        /// logic use this minute's settings. The time step clamps IsInsideVolumes before the
        /// weather step reads it. The sanity restore runs regardless of SanityPaused or the
        /// wellbeing toggle.
        /// </summary>
        public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            if (IsPaused)
            {
                return;
            }

            // Lazy lookup. A null EnviCoreInstance at this point throws.
            if (EnviTempInstance == null)
            {
                EnviTempInstance = EnviCoreInstance.GetComponent<EnvironmentModuleTemperature>();
            }

            DifficultyCachedWellbeingToggle =
                DifficultySystem.Instance.GetDifficultyProperty(difficultyPropWellbeingToggle);
            DifficultyCachedPermadeathToggle =
                DifficultySystem.Instance.GetDifficultyProperty(difficultyPropPermadeathToggle);
            DifficultyCachedHealthLossToggle =
                DifficultySystem.Instance.GetDifficultyProperty(DifficultyPropStatsHealthLossToggle);
            DifficultyCachedLossHungerMultiplier =
                DifficultySystem.Instance.GetDifficultyProperty(DifficultyPropStatsLossMultiplier);
            DifficultyCachedLossThirstMultiplier =
                DifficultySystem.Instance.GetDifficultyProperty(difficultyPropStatsLossThirstMultiplier);
            DifficultyCachedWarmthLossMultiplier =
                DifficultySystem.Instance.GetDifficultyProperty(difficultyPropWarmthLossMultiplier);

            OnMinutePassedStats(enviCoreInstance);
            OnMinutePassedAffliction(enviCoreInstance);
            OnMinutePassedTime(enviCoreInstance);
            OnMinutePassedWeather(enviCoreInstance);

            SanityLevel = Mathf.Clamp01(SanityLevel + wellbeingRestorePerHour / 60);

            if (StatGetValue("health") < 0.35f)
            {
                TutorialWindow.RequestTutorial(tutorialHealth);
            }

            if (StatGetValue("energy") < 0.5f)
            {
                TutorialWindow.RequestTutorial(tutorialEnergy);
            }

            if (StatGetValue("warmth") < 0.6f)
            {
                TutorialWindow.RequestTutorial(tutorialWarmth);
            }

            if (StatGetValue("hunger") < 0.5f)
            {
                TutorialWindow.RequestTutorial(tutorialStats);
            }

            if (StatGetValue("thirst") < 0.5f)
            {
                TutorialWindow.RequestTutorial(tutorialStats);
            }

            if (SanityLevel < 0.5f)
            {
                TutorialWindow.RequestTutorial(tutorialSanity);
            }
        }

        /// <summary>
        /// Hour and day ticks need no difficulty refresh; they go straight to stats and
        /// afflictions.
        /// </summary>
        public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {
            if (IsPaused)
            {
                return;
            }

            OnHourPassedStats(enviCoreInstance);
            OnHourPassedAffliction(enviCoreInstance);
        }

        public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {
            if (IsPaused)
            {
                return;
            }

            OnDayPassedStats(enviCoreInstance);
            OnDayPassedAffliction(enviCoreInstance);
            OnDayPassedTime(enviCoreInstance);
        }

        /// <summary>
        /// Each stat ticks first. Then every modifier is cleared and rebuilt from
        /// RuntimeStatModifiers, newest first, so RemoveAt(i) never shifts a bundle still to be
        /// visited.
        /// </summary>
        private void OnMinutePassedStats(EnvironmentCore enviCoreInstance)
        {
            RuntimeStats.ForEach(delegate(StatRuntime x) { x.OnEnvironmentMinutePassed(enviCoreInstance); });

            // Reset all the modifiers and earned values only. Not sustained ones.
            StatsResetModifiers();

            for (int i = RuntimeStatModifiers.Count - 1; i >= 0; i--)
            {
                foreach (StatModifier modifier in RuntimeStatModifiers[i].BundleContents)
                {
                    modifier.ApplyTo(this);
                }

                // An expiring bundle has already been applied this minute. It is removed only once
                // MinutesActive passes MinutesToTimeout.
                if (RuntimeStatModifiers[i].UseTimeout)
                {
                    RuntimeStatModifiers[i].OnMinutePassed();

                    if (RuntimeStatModifiers[i].MinutesActive > RuntimeStatModifiers[i].MinutesToTimeout)
                    {
                        RuntimeStatModifiers[i].ResetTimeout();
                        RuntimeStatModifiers.RemoveAt(i);
                    }
                }
            }

            // Only clothing slots count: tool, accessory, head and lightstick slots are skipped.
            // Each empty one adds risk, so three bare slots add three epsilons per minute.
            foreach (EquipmentSlot x in SurvivorEquipmentInstance.EquipmentSlots)
            {
                if (!x.Id.StartsWith("slot_tool") && !x.Id.StartsWith("slot_misc_accessory") &&
                    !x.Id.StartsWith("slot_head") && !x.Id.StartsWith("slot_lightstick"))
                {
                    if (x.ItemInstance == null && StatGetValue(statWarmthReference.Id) < 0.05f)
                    {
                        AfflictionAddRisk(frostbiteRisk.Id, float.Epsilon);
                    }
                }
            }

            if (StatGetValue("energy") < 0.01f)
            {
                MinutesSinceNoEnergy++;
            }
            else
            {
                MinutesSinceNoEnergy = 0;
            }

            StatAddValue("health", healthRegenPerHour / 60);

            // Faint fires on the 91st consecutive minute with no energy, and again every minute
            // after that. The FaintingRoutine guard ignores the repeats until energy resets.
            if (MinutesSinceNoEnergy > 90)
            {
                Faint();
            }
        }

        private void OnHourPassedStats(EnvironmentCore enviCoreInstance)
        {
            RuntimeStats.ForEach(delegate(StatRuntime x) { x.OnEnvironmentHourPassed(enviCoreInstance); });
        }

        private void OnDayPassedStats(EnvironmentCore enviCoreInstance)
        {
            RuntimeStats.ForEach(delegate(StatRuntime x) { x.OnEnvironmentDayPassed(enviCoreInstance); });
        }

        /// <summary>
        /// Iterates backwards so an affliction removed during its own callback doesn't shift
        /// entries still to be visited. The hour and day loops below do the same.
        /// </summary>
        private void OnMinutePassedAffliction(EnvironmentCore enviCoreInstance)
        {
            for (int i = RuntimeAfflictions.Count - 1; i >= 0; i--)
            {
                RuntimeAfflictions[i].OnEnvironmentMinutePassed(enviCoreInstance);
            }
        }

        private void OnHourPassedAffliction(EnvironmentCore enviCoreInstance)
        {
            for (int i = RuntimeAfflictions.Count - 1; i >= 0; i--)
            {
                RuntimeAfflictions[i].OnEnvironmentHourPassed(enviCoreInstance);
            }
        }

        private void OnDayPassedAffliction(EnvironmentCore enviCoreInstance)
        {
            for (int i = RuntimeAfflictions.Count - 1; i >= 0; i--)
            {
                RuntimeAfflictions[i].OnEnvironmentDayPassed(enviCoreInstance);
            }
        }

        /// <summary>
        /// Counts consecutive minutes in the current place. Hour-based treatments and tracking fire
        /// on each multiple of 60 in that streak, not on the clock hour, so an hour split between
        /// inside and outside logs nothing.
        /// </summary>
        private void OnMinutePassedTime(EnvironmentCore enviCoreInstance)
        {
            if (enviCoreInstance == null)
            {
                return;
            }

            if (IsInsideVolumes < 0)
            {
                IsInsideVolumes = 0;
            }

            bool isOutside = IsInsideVolumes == 0;

            // Night covers hour values 0 to 8 inclusive and anything above 23. For example, 8:59
            // counts as night and 9:00 as day.
            bool isNightTime = (EnviCoreInstance.CurrentHour > 23) ||
                (EnviCoreInstance.CurrentHour >= 0 && EnviCoreInstance.CurrentHour <= 8);

            // This is the GAMEPLAY TIME MEASSUREMENT side of things. Not the world one.

            if (isOutside)
            {
                MinutesOutside = MinutesOutside + 1;
                MinutesInside = 0;

                if (!isNightTime)
                {
                    MinutesPassedOutsideDay = MinutesPassedOutsideDay + 1;

                    if (MinutesOutside > 60)
                    {
                        TriggerHealthAction(timeOutsideDayHealthAction);
                    }

                    // The day or night bucket is chosen from the hour at the minute the streak
                    // reaches each multiple of 60.
                    if (MinutesOutside > 0 && MinutesOutside % 60 == 0)
                    {
                        SessionManager.Instance.StatsAddValue(sessionTrackingOnDayOutside);

                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.globalHours, 1);
                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.globalHoursDay, 1);

                        if (IsResting)
                        {
                            TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.restingHours, 1);
                            TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.restingHoursDay, 1);
                            SessionManager.Instance.StatsAddValue(sessionTrackingOnHourSlept);
                        }

                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.outsideHours, 1);
                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.outsideHoursDay, 1);
                    }
                }
                else
                {
                    MinutesPassedOutsideNight = MinutesPassedOutsideNight + 1;

                    if (MinutesOutside > 30)
                    {
                        TriggerHealthAction(timeOutsideNightHealthAction);
                    }

                    if (MinutesOutside > 0 && MinutesOutside % 60 == 0)
                    {
                        SessionManager.Instance.StatsAddValue(sessionTrackingOnNightOutside);

                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.globalHours, 1);
                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.globalHoursNight, 1);

                        if (IsResting)
                        {
                            TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.restingHours, 1);
                            TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.restingHoursNight, 1);
                            SessionManager.Instance.StatsAddValue(sessionTrackingOnHourSlept);
                        }

                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.outsideHours, 1);
                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.outsideHoursNight, 1);
                    }
                }
            }
            else
            {
                MinutesInside = MinutesInside + 1;
                MinutesOutside = 0;

                if (!isNightTime)
                {
                    MinutesPassedInsideDay = MinutesPassedInsideDay + 1;

                    if (MinutesInside > 120)
                    {
                        TriggerHealthAction(timeInsideHealthAction);
                    }

                    // Past 2880 minutes both inside actions fire every minute, because the 120
                    // minute check also holds.
                    if (MinutesInside > 2880)
                    {
                        TriggerHealthAction(timeInsideLongHealthAction);
                    }

                    if (MinutesInside > 0 && MinutesInside % 60 == 0)
                    {
                        SessionManager.Instance.StatsAddValue(sessionTrackingOnDayInside);

                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.globalHours, 1);
                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.globalHoursDay, 1);

                        if (IsResting)
                        {
                            TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.restingHours, 1);
                            TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.restingHoursDay, 1);
                            SessionManager.Instance.StatsAddValue(sessionTrackingOnHourSlept);
                        }

                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.insideHours, 1);
                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.insideHoursDay, 1);
                    }
                }
                else
                {
                    MinutesPassedInsideNight = MinutesPassedInsideNight + 1;

                    if (MinutesInside > 120)
                    {
                        TriggerHealthAction(timeInsideHealthAction);
                    }

                    if (MinutesInside > 2880)
                    {
                        TriggerHealthAction(timeInsideLongHealthAction);
                    }

                    if (MinutesInside > 0 && MinutesInside % 60 == 0)
                    {
                        SessionManager.Instance.StatsAddValue(sessionTrackingOnNightInside);

                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.globalHours, 1);
                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.globalHoursNight, 1);

                        if (IsResting)
                        {
                            TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.restingHours, 1);
                            TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.restingHoursNight, 1);
                            SessionManager.Instance.StatsAddValue(sessionTrackingOnHourSlept);
                        }

                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.insideHours, 1);
                        TreatmentLogTime(AfflictionTreatment.TreatmentTimeType.insideHoursNight, 1);
                    }
                }
            }
        }

        /// <summary>
        /// For example, with an interval of 7, the 7th rollover sets the day count to 0 and the
        /// four counters to 1.
        /// </summary>
        private void OnDayPassedTime(EnvironmentCore enviCoreInstance)
        {
            if (enviCoreInstance == null)
            {
                return;
            }

            TimeDaysSinceReset = TimeDaysSinceReset + 1;

            if (TimeDaysSinceReset >= timeResetDayInterval)
            {
                TimeDaysSinceReset = 0;

                MinutesPassedOutsideDay = MinutesPassedOutsideNight = MinutesPassedInsideNight =
                    MinutesPassedInsideDay = 1;
            }

            SessionManager.Instance.StatsSetValue(sessionTrackingOnDaySurvived, EnviCoreInstance.GameplayDays);
        }

        #endregion

        #region DEBUG METHODS

        [Button]
        private void Hallucinate()
        {
            SanityLevel = 0.1f;
        }

        /// <summary>
        /// Samples the temperature one unit above the survivor and adds the clothing's
        /// cold-proofness. EnviTempInstance must already be set by a minute tick.
        /// </summary>
        public float GetFeelsLikeTemperature()
        {
            FeelsLikeTemperature =
                EnviTempInstance.Evaluate(transform.position + Vector3.up);

            FeelsLikeTemperature += SurvivorEquipmentInstance.ClothingGetColdProofness();

            return FeelsLikeTemperature;
        }

        /// <summary>
        /// A felt temperature above 0 uses the gain. 0 or below uses the loss times the difficulty
        /// multiplier: for example, -0.6 at ×1.5 gives -0.9/60 = -0.015 per minute. Inside below 15
        /// degrees, warmth stays where it is.
        /// </summary>
        private void OnMinutePassedWeather(EnvironmentCore enviCoreInstance)
        {
            if (enviCoreInstance == null)
            {
                return;
            }

            float feelsLikeTemperature = GetFeelsLikeTemperature();

            bool isOutside = IsInsideVolumes == 0;
            bool isTemperatureWarmer = feelsLikeTemperature > 0;

            // PHASE 1 : CALCULATE THERMAL VARIATION
            float warmth = feelsLikeTemperature > 0
                ? warmthAboveZeroGain
                : warmthBelowZeroLoss * DifficultyCachedWarmthLossMultiplier;

            if (!isOutside && feelsLikeTemperature < 15)
            {
                warmth = 0;
            }

            StatAddValue(statWarmthReference.Id, warmth / 60, false);

            // PHASE 5 : HANDLE TEMPERATURE CURING
            if (isTemperatureWarmer)
            {
                TreatmentToggle(hypothermiaTreatmentPerMinute);
            }

            // When the felt temperature is above 15, warmth is lifted back to 0.251 without
            // modifiers. For example, 0.10 gets 0.151 added.
            if (feelsLikeTemperature > 15 && StatGetValue(statWarmthReference.Id) < 0.25f)
            {
                StatAddValue(statWarmthReference.Id, 0.251f - StatGetValue(statWarmthReference.Id), true);
            }
        }

        #endregion

        #region DELEGATE METHODS

        void IEnvironmentWeatherListener.OnWeatherChanged(EnvironmentModuleWeather enviWeatherInstance,
            EnvironmentWeatherConditionProfile weatherInstance)
        {
            OnWellbeingEffect(weatherInstance.OnConditionWellbeingEffect);
        }

        void IEnvironmentWeatherAuroraListener.OnAuroraVisible(EnvironmentModuleWeather enviWeatherInstance)
        {
            OnWellbeingEffect(enviWeatherInstance.WellbeingOnAurora);
        }

        #endregion

        #region SAVING METHODS

        /// <summary>
        /// With no saved container the current state is kept. Stats are set before afflictions are
        /// re-enabled, and each re-enable also re-ticks stats and bumps its enable tracking. New
        /// pings are restored afterwards, so loading adds none.
        /// </summary>
        void ISaveable.OnGameLoaded()
        {
            SaveContainer saveFile = SaveManager.Instance.ReadContainer("survivorHealth");

            if (saveFile == null)
            {
                return;
            }

            foreach (StatRuntime stat in RuntimeStats)
            {
                stat.SetValue(saveFile.GetEntry<float>(stat.Data.Id));
            }

            ContactedAfflictionsTreatmets = saveFile.GetEntry<List<string>>("treatmentlog");

            int newPings = AfflictionNewPings;

            foreach (AfflictionRuntime.Saveable affliction in saveFile.GetEntry<List<AfflictionRuntime.Saveable>>("afflictions")
            )
            {
                AfflictionEnable(affliction.id);

                AfflictionRuntime afflictionRuntime = RuntimeAfflictions.Find(delegate(AfflictionRuntime x)
                {
                    return x.Data.Id == affliction.id;
                });

                if (afflictionRuntime != null)
                {
                    // SetupFromSave runs after AfflictionEnable, so saved progress overrides the
                    // fresh enable state.
                    afflictionRuntime.SetupFromSave(affliction);
                }
            }

            AfflictionNewPings = newPings;

            foreach (string contacted in saveFile.GetEntry<List<string>>("contacted"))
            {
                Affliction affliction = healthAfflictions.Contents.Find(delegate(Affliction x) { return x.Id == contacted; });

                // Ids missing from the bundle are skipped. Removing and then adding keeps one
                // entry per affliction even when AfflictionEnable above has already added it.
                if (affliction)
                {
                    ContactedAfflictions.Remove(affliction);
                    ContactedAfflictions.Add(affliction);
                }
            }

            // Read raw, without clamping.
            SanityLevel = saveFile.GetEntry<float>("wellbeingLevel");
        }

        /// <summary>
        /// Writes one float per stat under its id, plus active afflictions only, contacted ids, the
        /// treatment list and sanity. The keys match those OnGameLoaded reads.
        /// </summary>
        void ISaveable.OnGameSaving()
        {
            SaveContainer saveFile = new SaveContainer("survivorHealth");

            foreach (StatRuntime stat in RuntimeStats)
            {
                saveFile.SetEntry(stat.Data.Id, stat.CurrentValue);
            }

            List<AfflictionRuntime.Saveable> list = new List<AfflictionRuntime.Saveable>();
            foreach (AfflictionRuntime affliction in RuntimeAfflictions)
            {
                if (!affliction.Active)
                {
                    continue;
                }

                list.Add(new AfflictionRuntime.Saveable(affliction));
            }

            saveFile.SetEntry("afflictions", list);

            List<string> contacted = new List<string>();
            foreach (Affliction affliction in ContactedAfflictions)
            {
                contacted.Add(affliction.Id);
            }

            saveFile.SetEntry("contacted", contacted);

            saveFile.SetEntry("treatmentlog", ContactedAfflictionsTreatmets);

            saveFile.SetEntry("wellbeingLevel", SanityLevel);

            SaveManager.Instance.UpdateSave(saveFile);
        }

        #endregion
    }
}
