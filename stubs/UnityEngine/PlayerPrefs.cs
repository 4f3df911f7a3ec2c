// Stand-in for Unity's UnityEngine.PlayerPrefs: keys kept in playerprefs.json in StandIn.Engine.PersistentDataPath,
// written through on every change, read lazily, read again when the path changes, dropped from memory on Reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        public const string FileName = "playerprefs.json";

        // The file's shape; a key lives in only one of the three maps.
        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static readonly object gate = new object();
        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { WriteIndented = true };
        private static Store store;
        private static string loadedFrom;

        static PlayerPrefs()
        {
            StandIn.Engine.Resetting += () => { lock (gate) { store = null; loadedFrom = null; } };
        }

        private static string FilePath
        {
            get
            {
                string folder = StandIn.Engine.PersistentDataPath;
                return string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, FileName);
            }
        }

        private static Store Current
        {
            get
            {
                string path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    store = Load(path);
                    loadedFrom = path;
                }
                return store;
            }
        }

        private static Store Load(string path)
        {
            if (path == null || !File.Exists(path))
            {
                return new Store();
            }
            try
            {
                Store loaded = JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store();
                loaded.ints ??= new Dictionary<string, int>();
                loaded.floats ??= new Dictionary<string, float>();
                loaded.strings ??= new Dictionary<string, string>();
                return loaded;
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs: " + path + " is not readable, starting empty: " + e.Message);
                return new Store();
            }
        }

        private static void Write()
        {
            string path = loadedFrom;
            // When PersistentDataPath is empty there is no path, so nothing reaches disk and
            // values last only until the path changes or a reset. Unity always keeps prefs in its
            // own platform store.
            if (path == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temporary = path + ".tmp";
            File.WriteAllText(temporary, JsonSerializer.Serialize(store, jsonOptions));
            File.Move(temporary, path, true);
        }

        private static void Set<T>(string key, T value, Func<Store, Dictionary<string, T>> map)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (gate)
            {
                Store s = Current;
                s.ints.Remove(key);
                s.floats.Remove(key);
                s.strings.Remove(key);
                map(s)[key] = value;
                Write();
            }
        }

        private static T Get<T>(string key, T defaultValue, Func<Store, Dictionary<string, T>> map)
        {
            lock (gate)
            {
                T value;
                return key != null && map(Current).TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetInt(string key, int value) { Set(key, value, s => s.ints); }
        public static void SetFloat(string key, float value) { Set(key, value, s => s.floats); }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty, s => s.strings); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue, s => s.ints); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue, s => s.floats); }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue, s => s.strings); }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                Store s = Current;
                return key != null && (s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key));
            }
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                Store s = Current;
                if (key != null && (s.ints.Remove(key) | s.floats.Remove(key) | s.strings.Remove(key)))
                {
                    Write();
                }
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                store = new Store();
                loadedFrom = FilePath;
                Write();
            }
        }

        // Every change is already on disk; Save writes the file again (creating it if nothing was set yet).
        public static void Save()
        {
            lock (gate)
            {
                _ = Current;
                Write();
            }
        }
    }
}
