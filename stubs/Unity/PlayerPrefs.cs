// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in a JSON file so that they outlast a run. Not the real engine; it lets the game's code run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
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
                    return filePath ?? (filePath = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") is string env && env.Length > 0 ? env
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "bigtime", "playerprefs.json"));
                }
            }
            set
            {
                lock (gate)
                {
                    filePath = string.IsNullOrEmpty(value) ? null : value;
                    // Changing the path drops the cached store, so the next read loads from the
                    // new file; Unity has no such property.
                    store = null;
                }
            }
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
        public static void SetInt(string key, int value)
        {
            lock (gate)
            {
                Data.strings.Remove(key);
                Data.ints[key] = value;
                // Unity keeps changes in memory and writes them to disk on Save or when the
                // application quits, but this stub rewrites the whole JSON file on every SetInt,
                // SetString or deleting DeleteKey.
                Write();
            }
        }

        public static void SetString(string key, string value)
        {
            lock (gate)
            {
                Data.ints.Remove(key);
                Data.strings[key] = value ?? "";
                Write();
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (gate)
            {
                return Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
            }
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (gate)
            {
                return Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
            }
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                if (Data.ints.Remove(key) | Data.strings.Remove(key)) Write();
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                if (store != null) Write();
            }
        }
    }
}
