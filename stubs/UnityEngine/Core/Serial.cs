// Stand-in for the Unity engine's serializer: what Instantiate copies and how JSON data assets fill their fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine {
    static class Serial {
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly HashSet<Type> core = new HashSet<Type> { typeof(object), typeof(ValueType), typeof(Object), typeof(Component),
            typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform) };
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        // All fields of the stand-in's own types but [NonSerialized] ones; only the serialised ones of the game's types.
        internal static FieldInfo[] Fields(Type t) {
            if (fields.TryGetValue(t, out var r)) return r;
            var l = new List<FieldInfo>();
            for (var b = t; b != null && !core.Contains(b); b = b.BaseType)
                l.AddRange(b.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsNotSerialized && (b.Assembly == stubs || !f.IsInitOnly
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Ser(f.FieldType))));
            return fields[t] = l.ToArray();
        }
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool Elem(Type t) => !t.IsArray && !IsList(t) && Ser(t);
        static bool Ser(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray ? t.GetArrayRank() == 1 && Elem(t.GetElementType()) : IsList(t) ? Elem(t.GetGenericArguments()[0]) :
                !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract
                && (t.Assembly == stubs || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly));
        internal static object Create(Type t) {
            try { return Activator.CreateInstance(t, true); } catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
        static Dictionary<object, object> Map() => new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

        // Copy of a field value: Objects remapped into the copy, containers and plain classes deep-copied.
        // norm: a game field, which Unity's serializer never leaves null (strings, arrays, lists, nested classes).
        static object Val(object v, Type ft, Dictionary<object, object> map, bool norm, int depth) {
            if (v == null) {
                if (!norm || depth > 7) return null;
                if (ft == typeof(string)) return "";
                if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && Ser(ft)) v = Create(ft);
                else return null;
            }
            // References are remapped by identity, so two fields sharing one plain object still
            // share its single copy; Unity's serializer, without SerializeReference, gives each
            // field its own copy.
            if (map.TryGetValue(v, out var done)) return done;
            // A struct is returned as it stands, so an Object reference inside a serialised struct
            // keeps pointing at the original, whereas Unity's Instantiate points such references
            // into the copied hierarchy at the copy.
            if (v is Object || v is string || v.GetType().IsValueType) return v;
            var t = v.GetType();
            if (v is Delegate d) // listeners on objects of the copy now call the copies
                return Delegate.Combine(d.GetInvocationList().Select(x =>
                    x.Target != null && map.TryGetValue(x.Target, out var tg) ? Delegate.CreateDelegate(t, tg, x.Method) : x).ToArray());
            if (v is Array a) {
                var e = t.GetElementType();
                var n = Array.CreateInstance(e, a.Length);
                map[v] = n;
                for (int i = 0; i < a.Length; i++) n.SetValue(Val(a.GetValue(i), e, map, norm, depth + 1), i);
                return n;
            }
            if (t.Assembly == typeof(object).Assembly && !(v is IList) && !(v is IDictionary)) return v; // other system objects are shared
            var r = Create(t);
            map[v] = r;
            var g = t.IsGenericType ? t.GetGenericArguments() : new[] { typeof(object), typeof(object) };
            if (v is IDictionary dict)
                foreach (DictionaryEntry de in dict) ((IDictionary)r)[Val(de.Key, g[0], map, norm, depth + 1)] = Val(de.Value, g[1], map, norm, depth + 1);
            else if (v is IList list)
                foreach (var x in list) ((IList)r).Add(Val(x, g[0], map, norm, depth + 1));
            else CopyFields(v, r, map, depth + 1);
            return r;
        }
        static void CopyFields(object s, object d, Dictionary<object, object> map, int depth) {
            foreach (var f in Fields(s.GetType())) f.SetValue(d, Val(f.GetValue(s), f.FieldType, map, f.DeclaringType.Assembly != stubs, depth));
        }

        internal static Object Instantiate(Object original, Vector3? pos, Quaternion? rot) {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original is Component c ? c.gameObject : original as GameObject;
            if (!src) {
                var o = original.CloneAsset();
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = Map();
            var pairs = new List<(Component, Component)>();
            var root = Tree(src, map, pairs);
            root.name = src.name + "(Clone)";
            root.transform.localPosition = pos ?? src.transform.position;
            root.transform.localRotation = rot ?? src.transform.rotation;
            foreach (var (s, d) in pairs) {
                if (s is Behaviour b) ((Behaviour)d)._enabled = b._enabled;
                CopyFields(s, d, map, 0);
            }
            Engine.Refresh(root);
            return (Object)map[original];
        }
        // The copied hierarchy: new objects, newly constructed components, no lifecycle yet.
        static GameObject Tree(GameObject s, Dictionary<object, object> map, List<(Component, Component)> pairs) {
            var d = new GameObject(s.name, s.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) {
                self = s.self, tag = s.tag, layer = s.layer
            };
            map[s] = d;
            map[s.transform] = d.transform;
            d.transform.CopyFrom(s.transform);
            foreach (var c in s.components.Skip(1)) {
                var n = Engine.New(c.GetType(), d);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in s.transform.children) {
                var t = Tree(ch.gameObject, map, pairs).transform;
                t._parent = d.transform;
                d.transform.children.Add(t);
            }
            return d;
        }

        // JSON value into a field of type t; asset references are Resources paths.
        static object FromJson(JsonElement e, Type t) {
            switch (e.ValueKind) {
                case JsonValueKind.Null: return null;
                case JsonValueKind.True: case JsonValueKind.False: return e.GetBoolean();
                case JsonValueKind.String:
                    var s = e.GetString();
                    if (typeof(Object).IsAssignableFrom(t)) return Resources.Load(s, t);
                    if (t.IsEnum) return Enum.Parse(t, s, true);
                    return t == typeof(string) ? s : Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
                case JsonValueKind.Number:
                    return t.IsEnum ? Enum.ToObject(t, e.GetInt64()) : Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
                case JsonValueKind.Array:
                    var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    var items = e.EnumerateArray().Select(x => FromJson(x, et)).ToArray();
                    if (t.IsArray) {
                        var a = Array.CreateInstance(et, items.Length);
                        for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                        return a;
                    }
                    var l = (IList)Create(t);
                    foreach (var i in items) l.Add(i);
                    return l;
                default:
                    var o = Create(t);
                    Fill(o, e);
                    return o;
            }
        }
        internal static void Fill(object o, JsonElement e) {
            var fs = Fields(o.GetType());
            foreach (var p in e.EnumerateObject())
                if (fs.FirstOrDefault(f => f.Name == p.Name) is FieldInfo f) f.SetValue(o, FromJson(p.Value, f.FieldType));
            foreach (var f in fs)
                if (f.DeclaringType.Assembly != stubs && f.GetValue(o) == null) f.SetValue(o, Val(null, f.FieldType, Map(), true, 0));
        }
    }
}
