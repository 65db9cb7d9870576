/*
 * Keeps the current save as an in-memory map of containers keyed by id and moves it to and from
 * JSON files. Creating a save gives the meta container a session id, picks a unique file name from
 * session and time, then writes. Writing first lets every ISaveable push its state, then stamps
 * meta with path, time, difficulty name and day count. Loading replaces the whole map from a file
 * and sets a fresh load id, and SaveFileNotifyLoaded must be called afterwards for objects to pull
 * their state. Listing reads only meta containers and filters them by session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DraleNo.Engine.Utils;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Localization;
using MelleLio.Game.Difficulty;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Saves
{
    // Owns the save files: one JSON file (*.sav) a save, holding all the containers; its "meta" container describes it
    [HideMonoScript]
    public class SaveManager : MonoBehaviour
    {
        /// <summary>
        /// Id of the container that describes a save: session, path, timestamp, difficulty name
        /// (stype) and day count (sprogress).
        /// </summary>
        private const string MetaId = "meta";
        /// <summary>
        /// Local time as year, month, day, an underscore, then hours, minutes and seconds; used in
        /// file names and the meta timestamp.
        /// </summary>
        private const string TimestampFormat = "yyyyMMdd_HHmmss";
        /// <summary>
        /// Keeps Json.NET from turning date-like strings, such as the timestamp, into DateTime
        /// tokens on read, so they come back as written.
        /// </summary>
        private static readonly JsonSerializerSettings ReadSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        private static SaveManager instance;
        /// <summary>
        /// Cached after the first scene search; a destroyed instance compares equal to null in
        /// Unity, so the search then runs again.
        /// </summary>
        public static SaveManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<SaveManager>();
                }
                return instance;
            }
        }

        [SerializeField, Title("Save Manager")]
        private string saveFolderName = "Saves";

        public string SaveDataPath => Path.Combine(Application.persistentDataPath, saveFolderName);
        /// <summary>
        /// Replaced by a new random id on every file load, so it differs from one load to the next.
        /// </summary>
        public string LoadSessionId { get; private set; }

        /// <summary>
        /// Containers are held by reference, so edits to one returned by ReadContainer end up in
        /// the next write even without UpdateSave.
        /// </summary>
        private Dictionary<string, SaveContainer> Containers { get; set; } = new Dictionary<string, SaveContainer>();

        // Makes a new save file in the folder from the containers in memory (none for a new session) and returns its path
        public string SaveFileCreate(string directory, bool newSession, bool notifySaveables)
        {
            if (newSession)
            {
                // A new session starts from an empty map, so the meta below gets a new session id
                // and the file holds only meta plus what saveables add during the write.
                Containers.Clear();
            }

            SaveContainer meta = ReadContainer(MetaId) ?? new SaveContainer(MetaId);
            string session = meta.GetEntry<string>("session");
            // Null or empty means no session yet; a new GUID in "N" format (32 hex digits, no
            // dashes) becomes the session id.
            if (string.IsNullOrEmpty(session))
            {
                session = Guid.NewGuid().ToString("N");
                meta.SetEntry("session", session);
            }
            UpdateSave(meta);

            Directory.CreateDirectory(directory);
            string name = session + "_" + DateTime.Now.ToString(TimestampFormat);
            string path = Path.GetFullPath(Path.Combine(directory, name + ".sav"));
            // The same session within the same second gives the same name, so a counter is
            // appended: name.sav, then name_1.sav, name_2.sav, until a path is free.
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.GetFullPath(Path.Combine(directory, name + "_" + i + ".sav"));
            }

            SaveFileWrite(path, notifySaveables);
            return path;
        }

        public void SaveFileLoad(string path)
        {
            // A load replaces rather than merges the map. ToDictionary throws when two containers
            // share an id, and an unreadable file leaves the map empty.
            Containers = ReadFile(path).ToDictionary(x => x.Id);

            SaveContainer meta = ReadContainer(MetaId) ?? new SaveContainer(MetaId);
            // The path the file was actually loaded from replaces whatever path it stored, so a
            // copied or renamed file records its own location.
            meta.SetEntry("path", path);
            UpdateSave(meta);

            LoadSessionId = Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Only objects in loaded scenes at call time are notified; one that throws is logged and
        /// the rest still run.
        /// </summary>
        public void SaveFileNotifyLoaded()
        {
            foreach (ISaveable saveable in GameObjectUtils.FindObjectsOfType<ISaveable>(true))
            {
                try
                {
                    saveable.OnGameLoaded();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        public void SaveFileWrite(string path, bool notifySaveables)
        {
            // Saveables run before meta and the file are written, so containers they update land
            // in this file; one that throws is logged and skipped.
            if (notifySaveables)
            {
                foreach (ISaveable saveable in GameObjectUtils.FindObjectsOfType<ISaveable>(true))
                {
                    try
                    {
                        saveable.OnGameSaving();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
            }

            SaveContainer meta = ReadContainer(MetaId) ?? new SaveContainer(MetaId);
            meta.SetEntry("path", path);
            meta.SetEntry("timestamp", DateTime.Now.ToString(TimestampFormat));
            // Missing or destroyed objects skip the entry, leaving any earlier stype value in meta
            // unchanged.
            if (DifficultySystem.Instance && DifficultySystem.Instance.CurrentProfile)
            {
                meta.SetEntry("stype", LocalizationManager.GetString(DifficultySystem.Instance.CurrentProfile.NameLocaleId));
            }
            if (EnvironmentCore.Instance)
            {
                // Stored one-based as text: GameplayDays 0 becomes "1".
                meta.SetEntry("sprogress", (EnvironmentCore.Instance.GameplayDays + 1).ToString());
            }
            UpdateSave(meta);

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // All containers go into one indented JSON array, replacing any file already at the
            // path.
            File.WriteAllText(path, JsonConvert.SerializeObject(Containers.Values.ToList(), Formatting.Indented));
        }

        public SaveContainer ReadContainer(string id)
        {
            // Null when absent; callers fall back to a new container with ??.
            return Containers.TryGetValue(id, out SaveContainer container) ? container : null;
        }

        public void UpdateSave(SaveContainer container)
        {
            // Adds or replaces by id, so the last container stored for an id wins.
            Containers[container.Id] = container;
        }

        // The "meta" container of each save in the folder, of the given session only unless it is empty
        public List<SaveContainer> SaveFileGetAll(string directory, string session)
        {
            var saves = new List<SaveContainer>();
            // A missing folder means no saves, not an error.
            if (!Directory.Exists(directory))
            {
                return saves;
            }

            foreach (string file in Directory.GetFiles(directory, "*.sav"))
            {
                // Each file is parsed whole to find its meta; unreadable files give no containers
                // and are left out.
                SaveContainer meta = ReadFile(file).Find(x => x.Id == MetaId);
                // A null or empty session lists every save; otherwise only saves whose meta
                // session matches are kept.
                if (meta == null || (!string.IsNullOrEmpty(session) && meta.GetEntry<string>("session") != session))
                {
                    continue;
                }
                // The path is set from where the file really is; this meta is a copy read from
                // disk, so neither the file nor the in-memory map changes.
                meta.SetEntry("path", Path.GetFullPath(file));
                saves.Add(meta);
            }
            return saves;
        }

        public void SaveFileDelete(string path)
        {
            // A missing file is ignored.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        // Deletes every save of the session in memory
        public void SaveFileDeleteBySession()
        {
            // No meta or no session in memory means nothing is deleted.
            string session = ReadContainer(MetaId)?.GetEntry<string>("session");
            if (string.IsNullOrEmpty(session))
            {
                return;
            }

            // Only the default save folder is searched, whichever folder the saves were created
            // in.
            foreach (SaveContainer meta in SaveFileGetAll(SaveDataPath, session))
            {
                SaveFileDelete(meta.GetEntry<string>("path"));
            }
        }

        private List<SaveContainer> ReadFile(string path)
        {
            try
            {
                // A file holding JSON null deserializes to null, which becomes an empty list.
                return JsonConvert.DeserializeObject<List<SaveContainer>>(File.ReadAllText(path), ReadSettings) ?? new List<SaveContainer>();
            }
            catch (Exception ex)
            {
                // Read and parse errors are logged as warnings and give an empty list, so callers
                // treat a bad file as holding no containers.
                Debug.LogWarning("Unreadable save file " + path + ": " + ex.Message);
                return new List<SaveContainer>();
            }
        }
    }
}
