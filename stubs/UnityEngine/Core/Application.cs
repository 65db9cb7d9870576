// Stand-in for Unity's Application, Debug and PlayerPrefs: product name and data path set by the start, Quit flags EngineHost, logs go to standard output, prefs kept in a file in the data folder between runs, as Unity keeps them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        private static string dataPath;

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string productName { get; set; } = "";

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Without a set path this stub uses the local application-data folder plus the product
        /// name, unlike Unity, whose path also holds the company name and which lets no code set
        /// it.
        /// </summary>
        public static string persistentDataPath
        {
            get { return dataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), productName); }
            set { dataPath = value; }
        }

        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(Text(message));
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + Text(message));
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }

    // Read from the data folder's file at their first use after a start, and written there at each change.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (KeyValuePair<string, JsonElement> entry in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                        {
                            values[entry.Key] = entry.Value.ValueKind == JsonValueKind.Number ? (object)entry.Value.GetInt32() : entry.Value.GetString();
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return Values.TryGetValue(key, out object value) && value is int i ? i : 0;
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out object value) && value is string s ? s : "";
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        /// <summary>
        /// Writing the file at each Set differs from Unity, which writes prefs to disk on
        /// PlayerPrefs.Save and when the application quits.
        /// </summary>
        private static void Set(string key, object value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        // A new start reads the file again.
        internal static void ResetState()
        {
            values = null;
        }
    }
}
