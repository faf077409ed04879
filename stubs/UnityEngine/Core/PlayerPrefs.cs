// Stand-in for UnityEngine's PlayerPrefs (Unity engine): kept in memory, saved as one JSON file at filePath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
    /// <summary>
    /// Values live in memory with a one-letter type prefix and reach disk only through Save, as
    /// JSON at filePath; with no filePath, Save writes nothing, and a key read as another type
    /// gives the default.
    /// </summary>
    public static class PlayerPrefs {
        static Dictionary<string, string> data = new Dictionary<string, string>(); // value prefixed by its type: i, f, s
        static string path;
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        // Host/tests: where Save writes; setting it loads that file (or starts empty).
        public static string filePath {
            get => path;
            set {
                path = value;
                data = value != null && File.Exists(value)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(value)) : new Dictionary<string, string>();
            }
        }
        static string Get(string key, char type) => data.TryGetValue(key, out var v) && v[0] == type ? v.Substring(1) : null;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s, inv) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, 'f') is string s ? float.Parse(s, inv) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static void SetInt(string key, int value) => data[key] = "i" + value.ToString(inv);
        public static void SetFloat(string key, float value) => data[key] = "f" + value.ToString("R", inv);
        public static void SetString(string key, string value) => data[key] = "s" + value;
        public static bool HasKey(string key) => data.ContainsKey(key);
        public static void DeleteAll() => data.Clear();
        internal static void DeleteKeys(System.Predicate<string> which) {
            foreach (var k in new List<string>(data.Keys)) if (which(k)) data.Remove(k);
        }
        public static void Save() {
            if (path == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(data));
        }
        internal static void Reset() => filePath = null;
    }
}
