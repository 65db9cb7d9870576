/*
 * Keeps an in-game calendar of minute, hour, day and year, and pushes it to an EnviroSky. A
 * coroutine started in Start calls AdvanceTime every UpdateInterval / TimeMultiplier real seconds.
 * AdvanceTime moves the calendar through Add, which fires minute, hour and day callbacks on every
 * registered IEnvironmentTimeListener. The core registers itself as one of those listeners and
 * forwards each callback to its registered subscenes. Calendar and gameplay counters are written
 * to and read from a save container named "environmentCore".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DraleNo.Engine.Utils;
using MelleLio.Engine.Saves;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Environment
{

    [HideMonoScript]
    public class EnvironmentCore : MonoBehaviour, ISaveable, IEnvironmentTimeListener
    {
        public enum TimePeriod { Minute, Hour, Day }
        /// <summary>
        /// Looked up lazily with FindObjectOfType on first access and cached in the public static
        /// field, which other code can also assign directly.
        /// </summary>
        public static EnvironmentCore Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<EnvironmentCore>();
                }
                return instance;
            }
        }
        public bool Paused => paused;
        public float UpdateInterval { get { return updateInterval; } private set { updateInterval = value; } }
        public float TimeMultiplier { get { return timeMultiplier; } private set { timeMultiplier = value; } }
        public int TimeStep { get { return timeStep; } private set { timeStep = value; } }
        public int StartingHour => startingHour;
        public int StartingMinute => startingMinute;
        public int StartingDay => startingDay;
        public int StartingYear => startingYear;
        public int UtcOffset => utcOffset;
        public float Longitude => longitude;
        public float Latitude => latitude;
        /// <summary>
        /// Add keeps these normalised: minute 0–59, hour 0–23 and day 0–365, with the year
        /// absorbing each overflow of the day.
        /// </summary>
        [UnityEngine.SerializeField, Title("Dbg"), ProgressBar(0, 23, 0.15f, 0.47f, 0.74f), ReadOnly]
        public int CurrentHour { get; set; }
        [UnityEngine.SerializeField, ProgressBar(0, 59, 0.15f, 0.47f, 0.74f), ReadOnly]
        public int CurrentMinute { get; set; }
        [UnityEngine.SerializeField, ProgressBar(1, 365, 0.15f, 0.47f, 0.74f), ReadOnly]
        public int CurrentDay { get; set; }
        [UnityEngine.SerializeField, ReadOnly]
        public int CurrentYear { get; set; }
        /// <summary>
        /// While this is non-null, the tick loop keeps waiting but advances no time.
        /// </summary>
        public Coroutine FastForwardCoroutine { get; set; }
        public float FastForwardCoroutineValue { get; set; }
        /// <summary>
        /// Unlike the calendar fields, these counters are never wrapped, so they keep the total
        /// time elapsed in play.
        /// </summary>
        public int GameplayMinutes { get; set; }
        public int GameplayHours { get; set; }
        /// <summary>
        /// Integer division of the running hour count, e.g. 50 gameplay hours give 2 days.
        /// </summary>
        public int GameplayDays => GameplayHours / 24;
        public bool ClampEnviroDayToMax => clampEnviroDayToMax;
        private List<EnvironmentCoreSubscene> Subscenes { get; set; }

        public static EnvironmentCore instance;
        [SerializeField, Space, Title("Update Settings"), Range(0.1f, 10f), LabelText("Update Interval (In Real Seconds)")]
        private float updateInterval = 1f;
        [SerializeField, Range(1, 60), LabelText("Time Step (In Game Minutes)")]
        private int timeStep = 1;
        [SerializeField, Range(1, 50)]
        private float timeMultiplier = 1f;
        [SerializeField, OnInspectorGUI("DrawTitle", append: false)]
        private bool paused = false;
        [SerializeField, Space]
        private EnviroSky targetEnviroSky;
        [SerializeField, Title("Time Settings"), Range(0, 23)]
        private int startingHour;
        [SerializeField, Range(0, 59)]
        private int startingMinute = 0;
        [SerializeField, Range(1, 365)]
        private int startingDay = 1;
        [SerializeField]
        private int startingYear = 1;
        [SerializeField]
        private bool clampEnviroDayToMax;
        [SerializeField, Title("Zone Settings"), Range(-13, 13)]
        private int utcOffset;
        [SerializeField, Range(-180, 180)]
        private float longitude;
        [SerializeField, Range(-90, 90)]
        private float latitude;
        /// <summary>
        /// Filled lazily by a scene search the first time it is needed, then kept current by
        /// Register and Deregister. Add drops destroyed entries before it dispatches.
        /// </summary>
        private List<IEnvironmentTimeListener> tickTargets;

        /// <summary>
        /// The core registers itself, so tickTargets already exists when OnDisable deregisters it.
        /// </summary>
        private void OnEnable()
        {
            RegisterTimeListener(this, gameObject);
        }
        private void OnDisable()
        {
            DeregisterTimeListener(this);
        }

        public void RegisterSubscene(EnvironmentCoreSubscene scene)
        {
            if (Subscenes == null)
            {
                Subscenes = new List<EnvironmentCoreSubscene>();
            }

            if (!Subscenes.Contains(scene))
            {
                Subscenes.Add(scene);
            }
        }
        /// <summary>
        /// Creates the list when it is missing so that the Remove call cannot fail on null.
        /// </summary>
        public void DeregisterSubscene(EnvironmentCoreSubscene scene)
        {
            if (Subscenes == null)
            {
                Subscenes = new List<EnvironmentCoreSubscene>();
            }

            Subscenes.Remove(scene);
        }

        private void Start()
        {
            if (Subscenes == null)
            {
                Subscenes = new List<EnvironmentCoreSubscene>();
            }

            // Seeds the sky from the current calendar with each value raised by one, then copies
            // the zone settings so the sky can place the sun for this location.
            targetEnviroSky.SetTime(CurrentYear + 1, CurrentDay + 1, CurrentHour + 1, CurrentMinute + 1, 0);
            targetEnviroSky.GameTime.utcOffset = UtcOffset;
            targetEnviroSky.GameTime.Latitude = Latitude;
            targetEnviroSky.GameTime.Longitude = Longitude;

            Debug.Log("[Time & Weather] Starting Routines");

            StartCoroutine(TimeTickRoutine());

            // This only runs if no listener has registered yet, which would otherwise have built
            // the list.
            if (tickTargets == null)
            {
                tickTargets = GameObjectUtils.FindObjectsOfType<IEnvironmentTimeListener>(true);
            }
        }
        /// <summary>
        /// Resets only the calendar to the inspector starting values; the gameplay counters are
        /// left untouched.
        /// </summary>
        private void LoadDefauls()
        {
            Debug.Log("[Time & Weather] Loading Defaults");
            CurrentMinute = startingMinute;
            CurrentHour = startingHour;
            CurrentDay = startingDay;
            CurrentYear = startingYear;
        }

        public void Pause()
        {
            paused = true;
        }
        public void Unpause()
        {
            paused = false;
        }

        /// <summary>
        /// Converts the duration to minutes before adding, e.g. 1 hour 30 minutes becomes Add(90).
        /// Pass updateEnviro false to move the calendar without pushing it to the sky.
        /// </summary>
        public void AdvanceTime(int hours, int minutes, bool updateEnviro = true)
        {
            Add(minutes + (hours * 60));

            if (updateEnviro)
            {
                UpdateEnviro();
            }
        }
        /// <summary>
        /// Hour plus a fraction for the minutes, e.g. 14:30 gives 14.5.
        /// </summary>
        public float ToFloat()
        {
            return CurrentHour + ((float)CurrentMinute / 60);
        }
        /// <summary>
        /// Zero-padded 24-hour clock text, e.g. 9:05 becomes "09:05".
        /// </summary>
        public override string ToString()
        {
            return CurrentHour.ToString("00") + ":" + CurrentMinute.ToString("00");
        }
        public void RegisterTimeListener(IEnvironmentTimeListener instance, GameObject gameObject)
        {
            if (tickTargets == null)
            {
                tickTargets = GameObjectUtils.FindObjectsOfType<IEnvironmentTimeListener>(true);
            }

            // Duplicates are ignored, and so are listeners whose GameObject lives in a different
            // scene from the core, compared by scene handle.
            if (tickTargets.Contains(instance) || gameObject.scene.handle != this.gameObject.scene.handle)
            {
                return;
            }

            tickTargets.Add(instance);
        }
        public void DeregisterTimeListener(IEnvironmentTimeListener instance)
        {
            tickTargets.Remove(instance);
        }

        /// <summary>
        /// Runs for the object's lifetime. Each pass waits UpdateInterval / TimeMultiplier real
        /// seconds, e.g. 1 / 2 gives 0.5 s per TimeStep of game minutes. While the core is disabled
        /// or paused, or a fast-forward is running, the loop keeps waiting without advancing time.
        /// </summary>
        private IEnumerator TimeTickRoutine()
        {
            while (true)
            {
                // If we're paused, just simply eat the loop until the moment the player resumes
                if (!enabled || paused || FastForwardCoroutine != null)
                {
                    yield return new WaitForSeconds(UpdateInterval / TimeMultiplier);
                }
                else
                {
                    AdvanceTime(0, TimeStep);

                    yield return new WaitForSeconds(UpdateInterval / TimeMultiplier);
                }
            }
        }
        /// <summary>
        /// Normalises the calendar first, then fires the callbacks, so every listener sees the
        /// final time. Example from 23:50 with 90 minutes: the minute becomes 140, which gives 2
        /// hours, so the hour becomes 25 and the minute 20. That gives 1 day, so the day goes up by
        /// one and the hour becomes 1. Listeners then receive 90 minute calls, 2 hour calls and 1
        /// day call, in that order.
        /// </summary>
        private void Add(int minutes)
        {
            CurrentMinute += minutes;

            GameplayMinutes += minutes;

            // Hours are taken from the overflow of the minute before it is wrapped, and the same
            // hour count feeds the running gameplay hours.
            int hours = CurrentMinute / 60;

            CurrentHour += hours;

            GameplayHours += hours;

            CurrentMinute %= 60;

            int days = CurrentHour / 24;

            CurrentDay += days;
            CurrentHour %= 24;

            // The day wraps at 366, so the stored day ranges from 0 to 365.
            CurrentYear += CurrentDay / 366;
            CurrentDay %= 366;

            // Clear empty entries in the target tick refs
            tickTargets.RemoveAll(item => item == null);

            // Each listener is called inside its own try block, so one that throws is logged and
            // does not stop the others or the later batches.
            for (int i = 0; i < minutes; i++)
            {
                for (int j = 0; j < tickTargets.Count; j++)
                {
                    try
                    {
                        tickTargets[j].OnEnvironmentMinutePassed(this);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            for (int i = 0; i < hours; i++)
            {
                for (int j = 0; j < tickTargets.Count; j++)
                {
                    try
                    {
                        tickTargets[j].OnEnvironmentHourPassed(this);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            for (int i = 0; i < days; i++)
            {
                for (int j = 0; j < tickTargets.Count; j++)
                {
                    try
                    {
                        tickTargets[j].OnEnvironmentDayPassed(this);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
        /// <summary>
        /// Pushes the calendar to the sky without the offset of one that Start applies.
        /// </summary>
        private void UpdateEnviro()
        {
            int day = CurrentDay;
            // With clamping enabled, the sky is given day 0 once the starting day plus the
            // gameplay days reach the sky's year length. For example, starting day 360 plus 5
            // gameplay days gives 365, which meets a 365-day year.
            if (ClampEnviroDayToMax && GameplayDays + StartingDay >= targetEnviroSky.GameTime.DaysInYear)
            {
                day = 0;
            }

            targetEnviroSky.SetTime(CurrentYear, day, CurrentHour, CurrentMinute, 0);
        }

        /// <summary>
        /// Restores the calendar and gameplay counters under the same keys that OnGameSaving
        /// writes. When no container exists, it falls back to the starting values and skips the sky
        /// update.
        /// </summary>
        void ISaveable.OnGameLoaded()
        {
            var container = SaveManager.Instance.ReadContainer("environmentCore");

            if (container == null)
            {
                LoadDefauls();
                return;
            }

            CurrentMinute = container.GetEntry<int>("minute");
            CurrentHour = container.GetEntry<int>("hour");
            CurrentDay = container.GetEntry<int>("day");
            CurrentYear = container.GetEntry<int>("year");
            GameplayHours = container.GetEntry<int>("gameplay_hours");
            GameplayMinutes = container.GetEntry<int>("gameplay_minutes");

            UpdateEnviro();
        }
        /// <summary>
        /// Each key here must match the one read in OnGameLoaded, or that value will not be
        /// restored.
        /// </summary>
        void ISaveable.OnGameSaving()
        {
            var container = new SaveContainer("environmentCore");

            container.SetEntry("minute", CurrentMinute);
            container.SetEntry("hour", CurrentHour);
            container.SetEntry("day", CurrentDay);
            container.SetEntry("year", CurrentYear);
            container.SetEntry("gameplay_hours", GameplayHours);
            container.SetEntry("gameplay_minutes", GameplayMinutes);

            SaveManager.Instance.UpdateSave(container);
        }

        /// <summary>
        /// These three forwarders rely on Subscenes being non-null, which Start or a subscene
        /// registration guarantees.
        /// </summary>
        void IEnvironmentTimeListener.OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            Subscenes.ForEach(x => x.OnEnvironmentMinutePassed(this));
        }
        void IEnvironmentTimeListener.OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {
            Subscenes.ForEach(x => x.OnEnvironmentHourPassed(this));
        }
        void IEnvironmentTimeListener.OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {
            Subscenes.ForEach(x => x.OnEnvironmentDayPassed(this));
        }
    }
}
