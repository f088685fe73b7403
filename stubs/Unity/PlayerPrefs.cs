// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in a JSON file so that they outlast a run. Not the real engine; it lets the game's code run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static readonly object gate = new object();
        private static string filePath;
        private static Store store;

        // Host-settable. Default: $UNITY_PLAYERPREFS, else <LocalApplicationData>/bigtime/playerprefs.json.
        public static string FilePath
        {
            get
            {
                lock (gate)
                {
                    if (filePath == null) filePath = DefaultPath();
                    return filePath;
                }
            }
            set
            {
                lock (gate)
                {
                    filePath = string.IsNullOrEmpty(value) ? DefaultPath() : value;
                    store = null;
                }
            }
        }

        private static string DefaultPath()
        {
            string env = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
            if (!string.IsNullOrEmpty(env)) return env;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "bigtime", "playerprefs.json");
        }

        private static Store Data
        {
            get
            {
                if (store == null) store = Load(FilePath);
                return store;
            }
        }

        private static Store Load(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    Store s = JsonSerializer.Deserialize<Store>(File.ReadAllText(path));
                    if (s != null)
                    {
                        s.ints = s.ints ?? new Dictionary<string, int>();
                        s.floats = s.floats ?? new Dictionary<string, float>();
                        s.strings = s.strings ?? new Dictionary<string, string>();
                        return s;
                    }
                }
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("[Warning] PlayerPrefs: could not read " + path + ": " + e.Message);
            }
            return new Store();
        }

        private static void Write()
        {
            string path = FilePath;
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, path, true);
        }

        // A key holds one value of one type: setting it removes any value of another type.
        private static void Forget(Store s, string key)
        {
            s.ints.Remove(key);
            s.floats.Remove(key);
            s.strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            lock (gate)
            {
                Store s = Data;
                Forget(s, key);
                s.ints[key] = value;
                Write();
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (gate)
            {
                Store s = Data;
                Forget(s, key);
                s.floats[key] = value;
                Write();
            }
        }

        public static void SetString(string key, string value)
        {
            lock (gate)
            {
                Store s = Data;
                Forget(s, key);
                s.strings[key] = value ?? "";
                Write();
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            lock (gate)
            {
                return Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
            }
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (gate)
            {
                return Data.floats.TryGetValue(key, out float v) ? v : defaultValue;
            }
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            lock (gate)
            {
                return Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
            }
        }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                Store s = Data;
                return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                Store s = Data;
                if (!(s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key))) return;
                Forget(s, key);
                Write();
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                store = new Store();
                Write();
            }
        }

        // Everything is already written after each change.
        public static void Save()
        {
            lock (gate)
            {
                if (store != null) Write();
            }
        }
    }
}
