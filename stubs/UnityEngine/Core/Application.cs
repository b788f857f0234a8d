// Stand-in for the Unity engine: Application and PlayerPrefs (kept in a file under persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        private static string dataPath;

        // The persistent data folder: set by the host, else the environment variable UNITY_PERSISTENT_DATA_PATH, else a folder in the temp folder.
        public static string persistentDataPath
        {
            get
            {
                string path = dataPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "marble-game-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
            set
            {
                dataPath = value;
                // Unity's persistentDataPath has no setter; here a new folder also drops the
                // cached prefs, so values not yet saved are lost and the next read loads
                // playerprefs.json from the new folder.
                PlayerPrefs.Reload();
            }
        }

        public static string version { get; set; } = "1.0";

        // The last address the game asked to open (no browser is started).
        public static string LastOpenedURL { get; internal set; }

        public static void OpenURL(string url) => LastOpenedURL = url;

        public static void Quit()
        {
            foreach (MonoBehaviour b in EngineLoop.LiveObjects<MonoBehaviour>())
            {
                EngineLoop.Invoke(b, "OnApplicationQuit", null);
            }
            PlayerPrefs.Save();
            EngineLoop.QuitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        internal static void Reload() => values = null;

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key) => Values.Remove(key);

        public static void SetInt(string key, int value) => Values[key] = "i" + value.ToString(System.Globalization.CultureInfo.InvariantCulture);

        public static void SetString(string key, string value) => Values[key] = "s" + value;

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out string v) && v[0] == 'i' ? int.Parse(v.Substring(1), System.Globalization.CultureInfo.InvariantCulture) : defaultValue;

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out string v) && v[0] == 's' ? v.Substring(1) : defaultValue;
    }
}
