// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed key/value store kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Store Data
        {
            get
            {
                if (store == null) Reload();
                return store;
            }
        }

        // Host hook: re-reads the file (after the host or a test changed the data folder or the file).
        public static void Reload()
        {
            store = new Store();
            string path = FilePath;
            if (!File.Exists(path)) return;
            try
            {
                store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store();
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs: ignoring unreadable " + path + ": " + e.Message);
            }
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }

        static void Remove(string key)
        {
            Data.Floats.Remove(key);
            Data.Strings.Remove(key);
        }

        /// <summary>
        /// Each setter writes the file at once, unlike Unity, which writes on Save or when the
        /// application quits.
        /// </summary>
        public static void SetFloat(string key, float value) { Remove(key); Data.Floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Data.Strings[key] = value ?? ""; Save(); }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float v;
            return Data.Floats.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Data.Strings.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key) { Remove(key); Save(); }

    }
}
