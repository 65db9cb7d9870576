/*
 * Tracks per-playthrough statistics. A SessionTrackerPropBundle asset holds the stat definitions,
 * and SessionManager copies each one into a runtime list when it is enabled. It changes values by
 * id, reports each change to an AchievementsManager on the same GameObject, and raises a toggle
 * stat when a number stat reaches its target. Values are written to and read from a
 * "sessionTracking" save container keyed by stat id. Number stats are plain integers, while toggle
 * stats are kept at 0 or 1.
 */
using System.Collections.Generic;
using System.Linq;
using MelleLio.Engine.Saves;
using MelleLio.UI.Globals;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine
{
    /// <summary>
    /// One stat definition, edited in the bundle and copied for each session; Value holds the
    /// current count, while the serialized fields hold the id, display text, kind, defaults and an
    /// optional target.
    /// </summary>
    [System.Serializable]
    public class SessionTrackerProp
    {
        public enum PlaythroughStatType
        {
            number,
            toggle
        }

        [UnityEngine.SerializeField]

        [Sirenix.OdinInspector.HorizontalGroup("FirstRow", MinWidth = 0.8f)]
        [Sirenix.OdinInspector.GUIColor(1f, 0.7f, 0.7f, 1f)]
        private string statId;

        [UnityEngine.SerializeField]
        [Sirenix.OdinInspector.HorizontalGroup("FirstRow", MinWidth = 0.2f), Sirenix.OdinInspector.LabelWidth(150f)]
        [Sirenix.OdinInspector.GUIColor(1f, 0.7f, 0.7f, 1f)]
        private bool statIsVisible;

        [UnityEngine.SerializeField]
        [Sirenix.OdinInspector.ShowIf("statIsVisible", true)]
        [Sirenix.OdinInspector.GUIColor("OdinColor")]
        private string statString;

        [UnityEngine.SerializeField]
        [Sirenix.OdinInspector.GUIColor("OdinColor")]
        private PlaythroughStatType statType;

        [UnityEngine.SerializeField]
        [Sirenix.OdinInspector.ShowIf("statType", PlaythroughStatType.number, true)]
        [Sirenix.OdinInspector.GUIColor("OdinColor")]
        private int defaultValueAsNumber;

        /// <summary>
        /// Id of a toggle stat to raise once this number stat reaches targetValue; an empty string
        /// means no target.
        /// </summary>
        [UnityEngine.SerializeField]
        [Sirenix.OdinInspector.ShowIf("statType", PlaythroughStatType.number, true)]
        [Sirenix.OdinInspector.GUIColor("OdinColor")]
        private string targetStat;

        [UnityEngine.SerializeField]
        [Sirenix.OdinInspector.ShowIf("statType", PlaythroughStatType.number, true)]
        [Sirenix.OdinInspector.HideIf("targetStat", "", true)]
        [Sirenix.OdinInspector.GUIColor("OdinColor")]
        private int targetValue;

        [UnityEngine.SerializeField]
        [Sirenix.OdinInspector.ShowIf("statType", PlaythroughStatType.toggle, true)]
        [Sirenix.OdinInspector.GUIColor("OdinColor")]
        private bool defaultValueAsToggle;

        /// <summary>
        /// Value is a property rather than a serialized field, so the bundle asset keeps only
        /// defaults; runtime copies set it from those defaults in the copy constructor.
        /// </summary>
        public int Value { get; set; }
        public string StatId => statId;
        public bool StatIsVisible => statIsVisible;
        public string StatString => statString;
        public PlaythroughStatType StatType => statType;

        public string TargetStat => targetStat;
        public int TargetValue => targetValue;
        public int DefaultValueAsNumber => defaultValueAsNumber;
        public bool DefaultValueAsToggle => defaultValueAsToggle;

        /// <summary>
        /// Copies every definition field from a bundle entry, then sets Value to the default for
        /// its kind.
        /// </summary>
        public SessionTrackerProp(SessionTrackerProp reference)
        {
            statId = reference.StatId;
            statString = reference.StatString;
            statType = reference.StatType;
            statIsVisible = reference.statIsVisible;

            targetStat = reference.targetStat;
            targetValue = reference.targetValue;

            defaultValueAsNumber = reference.DefaultValueAsNumber;
            defaultValueAsToggle = reference.DefaultValueAsToggle;
            ResetStatValue();
        }

        /// <summary>
        /// Used by the bundle's Add button; every field except the id keeps its type default, so
        /// the kind is number and Value is 0.
        /// </summary>
        public SessionTrackerProp(string id)
        {
            this.statId = id;
        }

        public void AddStatValue(int value)
        {
            // Toggles are capped from above only: adding 1 to a toggle at 1 gives 2 and then 1,
            // while a negative amount can take it below 0.
            Value += value;

            if (StatType == PlaythroughStatType.toggle)
            {
                Value = Value > 1 ? 1 : Value;
            }
        }

        public void SetStatValue(int value)
        {
            switch (StatType)
            {
                case PlaythroughStatType.number:
                    {
                        Value = value;
                    }
                    break;
                case PlaythroughStatType.toggle:
                    {
                        // Any positive input turns a toggle on; zero or a negative value turns it
                        // off.
                        Value = value > 0 ? 1 : 0;
                    }
                    break;
            }
        }

        public void ResetStatValue()
        {
            switch (statType)
            {
                case PlaythroughStatType.number:
                    {
                        Value = DefaultValueAsNumber;
                    }
                    break;
                case PlaythroughStatType.toggle:
                    {
                        Value = DefaultValueAsToggle ? 1 : 0;
                    }
                    break;
            }
        }

        public int GetStatValue()
        {
            return Value;
        }

        /// <summary>
        /// Picks the inspector tint from the id's prefix, with the first match winning and white as
        /// the fallback; the GUIColor attributes refer to it by name.
        /// </summary>
        private Color OdinColor()
        {
            if (statId.StartsWith("challenge"))
            {
                return new Color(0.7f, 1f, 1f);
            }
            else if (statId.StartsWith("cooking"))
            {
                return new Color(1f, 0.7f, 0.5f);
            }
            else if (statId.StartsWith("exploration"))
            {
                return new Color(1f, 1f, 0.7f);
            }
            else if (statId.StartsWith("health"))
            {
                return new Color(0.7f, 1f, 0.7f);
            }
            else if (statId.StartsWith("herbs"))
            {
                return new Color(0.8f, 1f, 0.5f);
            }
            else if (statId.StartsWith("hunting"))
            {
                return new Color(0.7f, 0.5f, 1f);
            }
            else if (statId.StartsWith("items"))
            {
                return new Color(1f, 0.7f, 1f);
            }
            else if (statId.StartsWith("story"))
            {
                return new Color(0.7f, 0.7f, 1f);
            }

            return Color.white;
        }
    }

    [UnityEngine.CreateAssetMenu(fileName = "Playthrough Stats Bundle.asset", menuName = "Playthrough/StatsBundle")]
    public class SessionTrackerPropBundle : ScriptableObject
    {
        [UnityEngine.SerializeField]
        [Sirenix.OdinInspector.ListDrawerSettings(ShowPaging = true, NumberOfItemsPerPage = 19)]
        private List<SessionTrackerProp> trackedStatsList;

        public List<SessionTrackerProp> TrackedStatsList => trackedStatsList;

        [Sirenix.OdinInspector.Button("Sort")]
        private void SortList()
        {
            // Replaces the list with a copy ordered by stat id.
            trackedStatsList = new List<SessionTrackerProp>(trackedStatsList.OrderBy(x => x.StatId));
        }

        [Sirenix.OdinInspector.VerticalGroup("add")]
        [Sirenix.OdinInspector.Button("Add", Expanded = true, Style = Sirenix.OdinInspector.ButtonStyle.FoldoutButton)]
        private void AddStat(string id)
        {
            trackedStatsList.Add(new SessionTrackerProp(id));
            // New entries are sorted in right away, so the list stays ordered by id after each
            // add.
            SortList();
        }
    }


    public class SessionManager : MonoBehaviour, ISaveable
    {
        private static SessionManager instance;
        [UnityEngine.SerializeField]
        private SessionTrackerPropBundle trackingStatsBundle;

        /// <summary>
        /// Finds the scene's SessionManager on first use and caches it; a null result is not
        /// cached, so the search repeats until one exists.
        /// </summary>
        public static SessionManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<SessionManager>();
                }
                return instance;
            }
        }

        public SessionTrackerPropBundle TrackingStatsBundle => trackingStatsBundle;
        public List<SessionTrackerProp> TrackingStatsRuntime { get; set; }

        private void OnEnable()
        {
            // Each enable rebuilds the runtime stats from the bundle, resetting every value to its
            // default.
            StatsInitialize();
        }

        private void OnDisable()
        {
            if (UIHeadsUpNotification.Instance)
            {
                // Pending heads-up notifications are dropped when this manager is disabled.
                UIHeadsUpNotification.Instance.CancelQueue();
            }
        }

        private void StatsInitialize()
        {
            // An existing list is cleared and reused rather than replaced.
            if (TrackingStatsRuntime == null)
            {
                TrackingStatsRuntime = new List<SessionTrackerProp>();
            }
            else
            {
                TrackingStatsRuntime.Clear();
            }

            foreach (var blueprint in TrackingStatsBundle.TrackedStatsList)
            {
                TrackingStatsRuntime.Add(new SessionTrackerProp(blueprint));
            }
        }

        public void StatsAddValue(string statId, int value = 1)
        {
            // Builds the runtime list if a caller arrives before OnEnable has run.
            if (TrackingStatsRuntime == null)
            {
                StatsInitialize();
            }

            if (string.IsNullOrEmpty(statId))
            {
                return;
            }

            // Lookups are linear and take the first matching id, so a duplicate id in the bundle
            // hides the later entries.
            SessionTrackerProp statTarget = TrackingStatsRuntime.Find(x => x.StatId == statId);
            if (statTarget == null)
            {
                Debug.LogWarning("invalid stat id " + statId);
                return;
            }

            statTarget.AddStatValue(value);

            AchievementsManager achievementManager = GetComponent<AchievementsManager>();

            if (achievementManager)
            {
                // Achievements receive the value after the add, with the toggle cap already
                // applied.
                achievementManager.OnStatChanged(statId, statTarget.GetStatValue());
            }

            // Target handling runs after the achievement notification, and the raised toggle does
            // not notify achievements itself.
            if (statTarget.TargetStat != string.Empty)
            {
                SessionTrackerProp statToHandleTarget = TrackingStatsRuntime.Find(x => x.StatId == statTarget.TargetStat);
                // The target must be an existing toggle stat; otherwise a warning is logged and
                // nothing else happens.
                if (statToHandleTarget == null || statToHandleTarget.StatType == SessionTrackerProp.PlaythroughStatType.number)
                {
                    Debug.LogWarning("invalid stat to toggle id " + statId);
                    return;
                }

                // This runs on every add once the threshold is met, but a toggle stays capped at
                // 1. With a target value of 10, the add that reaches 10 turns the toggle on, and
                // later adds keep it on.
                if (statTarget.GetStatValue() >= statTarget.TargetValue)
                {
                    statToHandleTarget.AddStatValue(1);
                }
            }
        }

        public void StatsSetValue(string statId, int value)
        {
            if (TrackingStatsRuntime == null)
            {
                StatsInitialize();
            }

            if (string.IsNullOrEmpty(statId))
            {
                return;
            }

            var statTarget = TrackingStatsRuntime.Find(x => x.StatId == statId);
            if (statTarget == null)
            {
                Debug.LogWarning("invalid stat id " + statId);
                return;
            }

            // Setting a value skips target handling, so a target toggle is raised only through
            // StatsAddValue.
            statTarget.SetStatValue(value);

            var achievementManager = GetComponent<AchievementsManager>();

            if (achievementManager)
            {
                // Achievements get the value as passed, not as stored, so setting a toggle to 5
                // stores 1 but reports 5.
                achievementManager.OnStatChanged(statId, value);
            }
        }

        public int StatsGetValue(string statId)
        {
            if (TrackingStatsRuntime == null)
            {
                StatsInitialize();
            }

            if (string.IsNullOrEmpty(statId))
            {
                // Empty or unknown ids read as 0, the same as a stat whose value is 0.
                return 0;
            }

            var statTarget = TrackingStatsRuntime.Find(x => x.StatId == statId);
            if (statTarget == null)
            {
                Debug.LogWarning("invalid stat id " + statId);
                return 0;
            }
            return statTarget.GetStatValue();
        }

        void ISaveable.OnGameLoaded()
        {
            var playthroughSave = SaveManager.Instance.ReadContainer("sessionTracking");
            if (playthroughSave == null)
            {
                // Without a saved container, the current values stay as they are.
                return;
            }

            // Values are reset to their defaults first, then each stat takes its saved entry by
            // id. Going through SetStatValue turns saved toggles back into 0 or 1.
            StatsInitialize();
            foreach (var statProp in TrackingStatsRuntime)
            {
                statProp.SetStatValue(playthroughSave.GetEntry<int>(statProp.StatId));
            }
        }

        void ISaveable.OnGameSaving()
        {
            // A fresh container holds every runtime stat's current value under its id and is
            // handed to UpdateSave.
            var playthroughSave = new SaveContainer("sessionTracking");
            foreach (var statProp in TrackingStatsRuntime)
            {
                playthroughSave.SetEntry(statProp.StatId, statProp.GetStatValue());
            }
            SaveManager.Instance.UpdateSave(playthroughSave);
        }

    }

}
