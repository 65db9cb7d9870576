/*
 * Keeps the current value of each setting as a float keyed by setting id, notifies the registered
 * handlers with a matching id when a value changes, and stores the values as JSON. Start seeds the
 * defaults, plus the screen values when handleResolution is set, then applies the saved file, may
 * reapply the defaults for a new graphics device, and saves. Handlers register themselves and
 * receive the current value at once when their id is known. Later changes go through
 * OnSettingChanged, which ignores unknown ids and unchanged values. Enabled managers are kept in a
 * static list.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using MelleLio.Engine.Localization;
using MelleLio.Game.Mechanics.Equipables;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Audio;
using MelleLio.Game.Survivor.Building;
using MelleLio.Game.Survivor.Crafting;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Mapping;
using MelleLio.Game.Survivor.Utils;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace MelleLio.Engine.Settings
{
    public class SettingsManager : SerializedMonoBehaviour

    {
        /// <summary>
        /// Shared by all managers, created by the first OnEnable and null until then, so code
        /// reading ManagerInstances may see null.
        /// </summary>
        private static List<SettingsManager> managerInstances;

        public static List<SettingsManager> ManagerInstances => managerInstances;

        public string SettingsManagerId => settingsManagerId;

        [FormerlySerializedAs("settingsProfile")]
        [SerializeField]
        private SettingsCollection settingsList;

        public SettingsCollection SettingsList => settingsList;

        /// <summary>
        /// Created in Awake. Keys are setting ids, plus the device_ keys when handleResolution is
        /// set; multi-option settings store the option index as a float.
        /// </summary>
        public Dictionary<string, float> CurrentSettings { get; private set; }

        [Title("Graphics Specific Settings")]
        [SerializeField]
        public bool handleResolution = false;

        /// <summary>
        /// Set in Start, so LoadFromFile and SaveToFile need Start to have run first.
        /// </summary>
        private string SaveDataPath { get; set; }

        /// <summary>
        /// Registration does not check for duplicates, so a handler added twice is notified twice.
        /// </summary>
        private List<SettingsHandler> Handlers { get; set; } = new List<SettingsHandler>();

        [Title("Settings Manager Settings")]
        [SerializeField]
        private string settingsManagerId = "default";

        #region Standard Methods

        private void Awake()
        {
            // Created here so the dictionary exists before Start fills it.
            CurrentSettings = new Dictionary<string, float>();
        }

        private void OnEnable()
        {
            // The list is created lazily and never cleared, and the Contains check adds a manager
            // only once even if it is enabled again.
            if (managerInstances == null)
            {
                managerInstances = new List<SettingsManager>();
            }

            if (!managerInstances.Contains(this))
            {
                managerInstances.Add(this);
            }
        }

        private void OnDisable()
        {
            if (managerInstances == null) return;

            managerInstances.Remove(this);
        }

        private void Start()
        {
            // Defaults are stored first so every id exists; without them, OnSettingChanged in
            // LoadFromFile would reject every saved value as an unknown id.
            InitHandleDictionary();

            // The user's documents folder plus the product name; CreateDirectory does nothing when
            // the folder already exists.
            SaveDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + Application.productName;
            Directory.CreateDirectory(SaveDataPath);

            // Saved values replace the defaults and reach the handlers, and saved ids missing from
            // the list are logged and dropped.
            LoadFromFile();

            // This runs after loading, so on a new graphics device the auto-detect pass overwrites
            // loaded values with defaults.
            if (handleResolution)
            {
                InitHandleDetection();
            }

            // Writes back the merged set: saved ids no longer in the list drop out, and new ids
            // are written with their defaults.
            SaveToFile();
        }

        #endregion

        /// <summary>
        /// If its id is already known, the handler gets the stored value immediately, so a handler
        /// registering after Start still starts in sync; an unknown id waits for a later change.
        /// </summary>
        public void OnRegisterSettingHandler(SettingsHandler handler)
        {
            Handlers.Add(handler);

            if (!CurrentSettings.ContainsKey(handler.SettingId)) return;
            handler.OnNotify(CurrentSettings[handler.SettingId]);
        }

        public void OnUnregisterSettingHandler(SettingsHandler handler)
        {
            Handlers.Remove(handler);
        }

        public void OnNotifyHandlers(string settingId, float value)
        {
            // Every handler with a matching id is notified, in registration order.
            Handlers.FindAll((x) => x.SettingId == settingId).ForEach((x) => x.OnNotify(value));
        }

        public void OnSettingChanged(string settingId, float value)
        {

            // Unknown ids are rejected with an error, so only ids seeded by InitHandleDictionary
            // can change.
            if (!CurrentSettings.TryGetValue(settingId, out float oldValue))
            {
                Debug.LogError("[Graphics] - trying to change profile of setting that does not exist: " + settingId);
                return;
            }
            else if (oldValue == value)
            {
                return;
            }

            CurrentSettings[settingId] = value;

            OnNotifyHandlers(settingId, value);
        }

        public void LoadFromFile()
        {
            // Without a file, the defaults stay in place.
            if (!File.Exists(SaveDataPath + Path.DirectorySeparatorChar + "settings_" + SettingsManagerId.ToLower() + ".json")) return;

            // The file must hold a flat JSON object of numbers, such as {"fov": 0.9}; malformed
            // JSON makes DeserializeObject throw.
            var settings = JsonConvert.DeserializeObject<Dictionary<string, float>>(File.ReadAllText(SaveDataPath + Path.DirectorySeparatorChar + "settings_" + SettingsManagerId.ToLower() + ".json"));

            foreach (var setting in settings)
            {
                // Routing through OnSettingChanged means only known ids whose value differs notify
                // their handlers.
                OnSettingChanged(setting.Key, setting.Value);            
            }
        }
        
        public void SaveToFile()
        {
            var saveData = JsonConvert.SerializeObject(CurrentSettings, Formatting.Indented);

            // Overwrites the whole file with the indented JSON.
            File.WriteAllText(SaveDataPath + Path.DirectorySeparatorChar + "settings_" + SettingsManagerId.ToLower() + ".json", saveData);
        }

        /// <summary>
        /// Values that already equal the default are skipped by OnSettingChanged, and nothing is
        /// saved here.
        /// </summary>
        public void ResetDefaults()
        {
            foreach (var setting in SettingsList.settings)
            {
                OnSettingChanged(setting.settingId, setting.defaultValue);
            }
        }

        /// <summary>
        /// Performs the same reset to each setting's defaultValue as ResetDefaults.
        /// </summary>
        public void GraphicsAutoDetect()
        {
            foreach (var setting in SettingsList.settings)
            {
                OnSettingChanged(setting.settingId, setting.defaultValue);
            }
        }

        /// <summary>
        /// Static cache of Screen.resolutions, filled on the first request, shared by all managers
        /// and never refreshed afterwards.
        /// </summary>
        private static List<Resolution> currentResolutions;

        public List<Resolution> GraphicsGetResolutions()
        {

            if (currentResolutions == null)
            {
                currentResolutions = new List<Resolution>(Screen.resolutions);
            }

            return currentResolutions;
        }

        /// <summary>
        /// fullscreen is cast to FullScreenMode, and refresh is a rate in Hz.
        /// </summary>
        public void GraphicsSetWindowState(int width, int height, int refresh, int fullscreen)
        {
            // True when the requested width, height and refresh rate match an entry in the cached
            // list; for example, 1920, 1080 and 60 in the list sets exactly that mode.
            var notFound = GraphicsGetResolutions().Any((x) => x.width == width && x.height == height && x.refreshRate == refresh);
            // The last entry of Screen.resolutions, used when no cached entry matches.
            var fallback = Screen.resolutions[Screen.resolutions.Length - 1];
            List<UIResolutionChange> changes = DraleNo.Engine.Utils.GameObjectUtils.FindObjectsOfType<UIResolutionChange>(true);
            // Each UIResolutionChange gets PrepCanvas before the resolution call and
            // RefreshFromChange after it.
            changes.ForEach((x) => x.PrepCanvas());

            if (notFound)
            {
                Screen.SetResolution(width, height, (FullScreenMode)fullscreen, refresh);
                Debug.Log("[Graphics] Set Res - " + width + "x" + height + "@" + refresh);
            }
            else
            {
                Screen.SetResolution(fallback.width, fallback.height, (FullScreenMode)fullscreen, fallback.refreshRate);
                Debug.LogError("[Graphics] Loaded Fallback Resolution");
                Debug.Log("[Graphics] Set Res - " + fallback.width + "x" + fallback.height + "@" + fallback.refreshRate);
            }
            changes.ForEach((x) => x.RefreshFromChange());
        }

        /// <summary>
        /// Uses Dictionary.Add, so a duplicate setting id, or an id equal to a device_ key, throws
        /// and stops the rest of the setup; calling this twice also throws.
        /// </summary>
        private void InitHandleDictionary()
        {
            if (handleResolution)
            {
                // The device keys hold the current window size, the monitor refresh rate and
                // FullScreenWindow as an int mode; later loads may replace them.
                CurrentSettings.Add("device_width", Screen.width);
                CurrentSettings.Add("device_height", Screen.height);
                CurrentSettings.Add("device_refresh", Screen.currentResolution.refreshRate);
                CurrentSettings.Add("device_mode", ((int)FullScreenMode.FullScreenWindow));
            }

            for (int i = 0; i < SettingsList.settings.Count; i++)
            {
                CurrentSettings.Add(SettingsList.settings[i].settingId, SettingsList.settings[i].defaultValue);
                // Handlers that are already registered receive each default as it is added.
                OnNotifyHandlers(SettingsList.settings[i].settingId, SettingsList.settings[i].defaultValue);
            }
        }

        private void InitHandleDetection()
        {
            // The device id is written as uppercase hex, so 255 becomes "FF".
            var deviceId = Convert.ToString(SystemInfo.graphicsDeviceID, 16).ToUpper();

            // The defaults are reapplied on the first run or when the stored id differs, and the
            // new id is stored before the reset.
            if (!PlayerPrefs.HasKey("device_id") || PlayerPrefs.GetString("device_id") != deviceId)
            {
                PlayerPrefs.SetString("device_id", deviceId);
                GraphicsAutoDetect();
            }
        }
    }
}
