// Stand-in for the Unity engine: PlayerPrefs kept in a file under the user's home, so settings
// survive a restart of the host; tests point FilePath at a temporary file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".spacebase", "playerprefs.txt");

        /// <summary>Where the values are kept; setting it reloads them from that file.</summary>
        public static string FilePath
        {
            get => filePath;
            set { filePath = value; values = null; }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(filePath))
                    foreach (var line in File.ReadAllLines(filePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Uri.UnescapeDataString(line[..tab])] = Uri.UnescapeDataString(line[(tab + 1)..]);
                    }
                return values;
            }
        }

        private static string Get(string key) => Values.TryGetValue(key, out var v) ? v : null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => Values[key] = value ?? "";

        /// <summary>
        /// GetInt and GetFloat parse whatever text is stored, so a key set by SetString("5") reads
        /// back as 5. Unity keeps a type per key and returns the default on a mismatch.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) =>
            int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key) ?? defaultValue;

        /// <summary>
        /// Values reach the file only here. Unity also writes them when the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            File.WriteAllLines(filePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        }
    }
}
