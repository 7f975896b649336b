// Stand-in for Unity's PlayerPrefs: typed settings kept in a file under Application.persistentDataPath,
// written at each change so that they survive a restart of the program.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each key as a type tag plus invariant-culture text in one JSON file, loaded on first
    /// access; a read whose stored tag differs from the requested type returns the default.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> entries;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, string[]> Entries
        {
            get
            {
                if (entries == null) Reload();
                return entries;
            }
        }

        internal static void Reload()
        {
            entries = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string[]>();
        }

        static void Set(string key, string type, string value)
        {
            Entries[key] = new[] { type, value };
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(entries));
        }

        static string Get(string key, string type)
        {
            return Entries.TryGetValue(key, out string[] entry) && entry[0] == type ? entry[1] : null;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Set(key, "string", value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value = Get(key, "int");
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string value = Get(key, "float");
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "string") ?? defaultValue;
        }

    }
}
