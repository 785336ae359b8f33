// Stand-in for UnityEngine.PlayerPrefs: a JSON file named by $TRIANGLE_PREFS (default triangle-prefs.json in the current
// directory), read at first use and at Engine.Reset, written through on every change. Ints and floats keep their type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static Dictionary<string, object> D { get { if (data == null) Load(); return data; } }
        static string FilePath => Environment.GetEnvironmentVariable("TRIANGLE_PREFS") is string s && s.Length > 0 ? s : "triangle-prefs.json";

        internal static void Load()
        {
            data = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
            foreach (var p in doc.RootElement.EnumerateObject())
                data[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                    : p.Value.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) >= 0 ? p.Value.GetSingle() : (object)p.Value.GetInt32();
        }

        public static void Save()
        {
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var kv in D)
                {
                    w.WritePropertyName(kv.Key);
                    if (kv.Value is string s) w.WriteStringValue(s);
                    else if (kv.Value is int i) w.WriteNumberValue(i);
                    else { var f = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture); w.WriteRawValue(f.IndexOfAny(new[] { '.', 'E' }) < 0 ? f + ".0" : f); }
                }
                w.WriteEndObject();
            }
            File.WriteAllBytes(FilePath, ms.ToArray());
        }

        /// <summary>
        /// Each change is written to the file at once, while Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { D[key] = value; Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => D.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => D.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => D.ContainsKey(key);
        public static void DeleteKey(string key) { D.Remove(key); Save(); }
    }
}
