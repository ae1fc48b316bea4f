// Stand-in for UnityEngine.PlayerPrefs of the Unity engine (the host, not rebuilt here): keys and
// values are kept in a JSON file under the user's home folder, so they last from run to run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static readonly string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-playerprefs.json");
        private static readonly Store Values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();

        public static bool HasKey(string key)
        {
            lock (Values) return Values.Ints.ContainsKey(key) || Values.Strings.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            lock (Values) return Values.Ints.TryGetValue(key, out var value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            lock (Values) Values.Ints[key] = value;
        }

        public static string GetString(string key)
        {
            lock (Values) return Values.Strings.TryGetValue(key, out var value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            lock (Values) Values.Strings[key] = value;
        }

        /// <summary>
        /// Writes every key to the file.
        /// </summary>
        public static void Save()
        {
            lock (Values) File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
