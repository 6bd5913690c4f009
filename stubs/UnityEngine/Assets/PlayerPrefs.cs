// Stand-in for UnityEngine.PlayerPrefs: keys kept in a JSON file in Application.persistentDataPath, re-read when that path changes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static readonly object gate = new object();
        static Dictionary<string, object> values;
        static string loadedFrom;

        // The keys of the current persistentDataPath, loaded from its file the first time they are needed there.
        static Dictionary<string, object> Values
        {
            get
            {
                // Prefs are kept here as a JSON file under persistentDataPath, unlike Unity, which
                // keeps PlayerPrefs in a per-platform store outside that folder.
                string dir = Application.persistentDataPath;
                if (values != null && loadedFrom == dir) return values;
                values = new Dictionary<string, object>();
                loadedFrom = dir;
                string file = Path.Combine(dir, FileName);
                if (!File.Exists(file)) return values;
                try
                {
                    foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
                    {
                        if (p.Value.Type == JTokenType.Integer) values[p.Name] = (int)p.Value;
                        else if (p.Value.Type == JTokenType.Float) values[p.Name] = (float)p.Value;
                        else if (p.Value.Type == JTokenType.String) values[p.Name] = (string)p.Value;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("PlayerPrefs: cannot read " + file + ": " + e.Message);
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            lock (gate)
            {
                Values[key] = value;
                // Each change is written to disk here at once, unlike Unity, which holds changes
                // in memory until Save or until the application quits.
                Write();
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
            }
        }

        static void Write()
        {
            Directory.CreateDirectory(loadedFrom);
            var json = new JObject();
            foreach (var kv in values) json[kv.Key] = JToken.FromObject(kv.Value);
            File.WriteAllText(Path.Combine(loadedFrom, FileName), json.ToString());
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }

        public static bool HasKey(string key)
        {
            lock (gate) return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                if (Values.Remove(key)) Write();
            }
        }

        // Every change is written at once, so Save only writes the same again.
        public static void Save()
        {
            lock (gate)
            {
                if (Values.Count > 0 || File.Exists(Path.Combine(loadedFrom, FileName))) Write();
            }
        }
    }
}
