// Stand-in for UnityEngine's Resources (Unity engine): prefabs the host registers, then data files under Engine.resourcesPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
    public class TextAsset : Object {
        public string text { get; internal set; }
    }

    public static class Resources {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        // Everything under the folder (sub-folders too), in path order.
        public static T[] LoadAll<T>(string path) where T : Object {
            var r = new List<T>();
            var pre = path.TrimEnd('/') + "/";
            foreach (var k in Engine.prefabs.Keys.Where(k => k.StartsWith(pre)).OrderBy(k => k, StringComparer.Ordinal))
                if (Load(k, typeof(T)) is T t) r.Add(t);
            var dir = Path.Combine(Engine.resourcesPath, path);
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)) {
                    var rel = Path.GetRelativePath(Engine.resourcesPath, f).Replace('\\', '/');
                    if (Load(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length), typeof(T)) is T t && !r.Contains(t)) r.Add(t);
                }
            return r.ToArray();
        }
        /// <summary>
        /// Returns an operation that is already finished and frees nothing, unlike Unity, which
        /// unloads unreferenced assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1 };

        // <path>.json is a ScriptableObject (type T, or its "type" field); any other file a blank T named after it.
        internal static Object Load(string path, Type t) {
            if (Engine.prefabs.TryGetValue(path, out var o) || cache.TryGetValue(path, out o) && t.IsInstanceOfType(o)
                || cache.TryGetValue(path + "|" + t, out o)) return Pick(o, t);
            var dir = Path.Combine(Engine.resourcesPath, Path.GetDirectoryName(path));
            var stem = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir, stem + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")).ToArray();
            var json = files.FirstOrDefault(f => f.EndsWith(".json"));
            if (json != null) {
                using var doc = JsonDocument.Parse(File.ReadAllText(json));
                var type = t;
                if (doc.RootElement.TryGetProperty("type", out var tn))
                    type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(tn.GetString())).FirstOrDefault(x => x != null) ?? t;
                if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) {
                    o = (Object)Activator.CreateInstance(type, true);
                    o.name = stem;
                    cache[path] = o;
                    Serial.Fill(o, doc.RootElement);
                    return Pick(o, t);
                }
            }
            // An untyped Load of a file that is not a JSON asset gives null here; Unity returns
            // whatever asset lies at that path.
            if (files.Length == 0 || t == typeof(Object) || t.IsAbstract || typeof(Component).IsAssignableFrom(t)) return null;
            o = t == typeof(GameObject) ? Engine.CreatePrefab(stem) : (Object)Serial.Create(t);
            o.name = stem;
            // Only a TextAsset reads the file; any other type stays a blank object, where Unity
            // imports the file's data.
            if (o is TextAsset a) a.text = File.ReadAllText(files[0]);
            return cache[path + "|" + t] = o;
        }
        // A prefab also answers for its components (Load<CountryBall>("Prefabs/CountryBall")).
        static Object Pick(Object o, Type t) =>
            t.IsInstanceOfType(o) ? o : o is GameObject g && typeof(Component).IsAssignableFrom(t) ? g.GetComponent(t) : null;
    }
}
