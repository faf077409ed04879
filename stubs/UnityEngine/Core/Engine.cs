// The stand-in's own loop (no Unity counterpart): host and tests drive frames, scenes and assets through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class Engine {
        public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        // Raised each frame after Update and coroutines, before LateUpdate.
        public static event Action onUpdate;
        // Exceptions thrown by game code in messages and coroutines; logged, and the loop goes on as in Unity.
        public static readonly List<Exception> errors = new List<Exception>();

        internal const string DontDestroy = "DontDestroyOnLoad";
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<(Object o, float at)> doomed = new List<(Object, float)>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        static readonly List<(int index, bool additive, AsyncOperation op)> loads = new List<(int, bool, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string activeScene = "", loadingScene;
        internal static string sceneForNew => loadingScene ?? activeScene;
        static bool inFrame, initialised;
        static float fixedTime;

        public static void Reset() {
            foreach (var g in objects.Where(g => g.transform._parent is null).ToArray()) Kill(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); startQueue.Clear(); doomed.Clear();
            scenes.Clear(); prefabs.Clear(); loads.Clear(); errors.Clear();
            Resources.cache.Clear();
            activeScene = ""; loadingScene = null; initialised = false; fixedTime = 0; onUpdate = null;
            Time.Reset(); Input.Reset(); PlayerPrefs.Reset(); Application.Reset();
            DG.Tweening.DOTween.KillAll();
        }
        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));
        public static void RegisterPrefab(string path, Object asset) => prefabs[path] = asset;
        // A prefab asset: no lifecycle, not in any scene. Parent children to it before adding their components.
        public static GameObject CreatePrefab(string name) => new GameObject(name) { asset = true };

        public static void Frame(float dt = 1f / 30f) {
            try { inFrame = true; Tick(dt); } finally { inFrame = false; }
        }
        static void Tick(float dt) {
            Time.Advance(dt);
            Input.Begin();
            while (startQueue.Count > 0) {
                var q = startQueue.ToArray();
                startQueue.Clear();
                foreach (var m in q)
                    if (!m.started && m.on && !m.destroyed) {
                        m.started = true;
                        if (Call(m, Method(m.GetType(), "Start")) is IEnumerator e) StartCoroutine(m, e, null);
                    }
            }
            float d = Time.deltaTime;
            fixedTime += d;
            Time.deltaTime = Time.fixedDeltaTime;
            // fixedTime accumulates frame time, and FixedUpdate runs once for each whole
            // fixedDeltaTime in it, with the remainder carried to the next frame; during those
            // calls Time.deltaTime reads fixedDeltaTime, as in Unity.
            for (; fixedTime >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0; fixedTime -= Time.fixedDeltaTime) Each("FixedUpdate");
            Time.deltaTime = d;
            Each("Update");
            RunCoroutines();
            try { onUpdate?.Invoke(); } catch (Exception e) { Report(e); }
            Each("LateUpdate");
            for (int i = 0; i < doomed.Count; i++) {
                var (o, at) = doomed[i];
                // Objects are destroyed after LateUpdate once their time has come, within 1e-5
                // seconds, so Destroy(obj) leaves obj usable until the frame ends; a Destroy made
                // outside a frame waits for the next Frame.
                if (at <= Time.time + 1e-5f) { doomed.RemoveAt(i--); Kill(o); }
            }
            ApplyLoads();
            Input.End();
        }
        public static void Run(float seconds, float dt = 1f / 30f) {
            // The frame count is seconds/dt rounded up, and the 1e-4 absorbs float error, so
            // Run(1, 1/30f) gives 30 frames, not 31.
            for (int n = (int)Math.Ceiling(seconds / dt - 1e-4); n > 0; n--) Frame(dt);
        }
        // Sends a message (e.g. OnApplicationFocus, OnApplicationPause) to every active behaviour.
        public static void Broadcast(string message, object arg = null) {
            foreach (var m in behaviours.ToArray())
                if (m.on && !m.destroyed && Method(m.GetType(), message) is MethodInfo mi) Call(m, mi, arg);
        }

        // ---- lifecycle
        internal static Component New(Type t, GameObject g) {
            var c = (Component)Activator.CreateInstance(t, true);
            c.gameObject = g;
            g.components.Add(c);
            if (c is MonoBehaviour m) behaviours.Add(m);
            return c;
        }
        internal static void Refresh(GameObject g) {
            foreach (var c in g.components.ToArray()) if (c is MonoBehaviour m) RefreshOne(m);
            foreach (var t in g.transform.children.ToArray()) Refresh(t.gameObject);
        }
        internal static void RefreshOne(MonoBehaviour m) {
            if (m.destroyed) return;
            bool live = m.gameObject.Live;
            if (!live) StopCoroutines(m, c => true); // a deactivated object's coroutines end, even a disabled behaviour's
            if (live && !m.awoken) {
                m.awoken = true;
                Call(m, Method(m.GetType(), "Awake"));
                live = m.gameObject.Live;
            }
            if (live && m._enabled && !m.on) {
                m.on = true;
                if (!m.started) startQueue.Add(m);
                Call(m, Method(m.GetType(), "OnEnable"));
            } else if ((!live || !m._enabled) && m.on) {
                Disable(m);
            }
        }
        static void Disable(MonoBehaviour m) {
            m.on = false;
            Call(m, Method(m.GetType(), "OnDisable"));
        }
        static void Each(string message) {
            foreach (var m in behaviours.ToArray())
                if (m.started && m.on && !m.destroyed && Method(m.GetType(), message) is MethodInfo mi) Call(m, mi);
        }
        // Most derived method of that name with at most one parameter, private ones included.
        internal static MethodInfo Method(Type t, string name) {
            if (methods.TryGetValue((t, name), out var r)) return r;
            for (var b = t; r == null && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
                r = b.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(t, name)] = r;
        }
        internal static object Call(object target, MethodInfo mi, object arg = null) {
            if (mi == null) return null;
            try { return mi.Invoke(target, mi.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (Exception e) { Report(e is TargetInvocationException t ? t.InnerException : e); return null; }
        }
        static void Report(Exception e) {
            errors.Add(e);
            Debug.LogError(e);
        }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour m, IEnumerator routine, string method) {
            if (!m.gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + m.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = m, routine = routine, method = method };
            coroutines.Add(c);
            Step(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour m, Func<Coroutine, bool> which) {
            foreach (var c in coroutines) if (c.owner == (object)m && which(c)) c.done = true;
        }
        static void Step(Coroutine c) {
            bool more = false;
            try { more = c.routine.MoveNext(); } catch (Exception e) { Report(e); }
            if (!more) { c.done = true; return; }
            c.wait = c.routine.Current;
            c.frame = Time.frameCount;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
        }
        static void RunCoroutines() {
            foreach (var c in coroutines.ToArray()) {
                if (!c.done && c.frame < Time.frameCount && (
                        c.wait is WaitForSeconds ? Time.time >= c.until - 1e-5f :
                        c.wait is Coroutine o ? o.done :
                        !(c.wait is AsyncOperation a) || a.isDone))
                    Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- destruction
        internal static void Destroy(Object o, float t) {
            if (o) doomed.Add((o, Time.time + t));
        }
        static void Kill(Object o) {
            if (!o) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            var g = o as GameObject;
            if (!g && !(o is Component)) { o.destroyed = true; return; }
            var all = g ? g.GetComponentsInChildren<Component>(true) : new[] { (Component)o };
            var monos = all.OfType<MonoBehaviour>().ToArray();
            foreach (var m in monos) {
                StopCoroutines(m, c => true);
                if (m.on) Disable(m);
            }
            foreach (var m in monos) if (m.awoken) Call(m, Method(m.GetType(), "OnDestroy"));
            foreach (var c in all) {
                c.destroyed = true;
                if (c is MonoBehaviour m) behaviours.Remove(m);
                if (c is Transform t) { t.gameObject.destroyed = true; objects.Remove(t.gameObject); }
                else if (!g) c.gameObject.components.Remove(c);
            }
            if (!(g is null)) g.transform._parent?.children.Remove(g.transform); // g tests false by now
        }

        // ---- scenes
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
        internal static void LoadScene(int index, bool additive, AsyncOperation op) {
            if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene " + index + " is not registered"); return; }
            loads.Add((index, additive, op));
            // A synchronous load outside a frame is applied at once; inside a frame, or with an
            // AsyncOperation, it waits for ApplyLoads at the frame's end.
            if (!inFrame && op == null) ApplyLoads();
        }
        static void ApplyLoads() {
            while (loads.Count > 0 && (loads[0].op == null || loads[0].op.allowSceneActivation)) {
                var (index, additive, op) = loads[0];
                loads.RemoveAt(0);
                var (name, build) = scenes[index];
                if (!additive) {
                    foreach (var g in objects.Where(g => g.transform._parent is null && !g.asset && g.sceneName != DontDestroy).ToArray()) Kill(g);
                    activeScene = name;
                }
                loadingScene = name;
                try { build(); } catch (Exception e) { Report(e); } finally { loadingScene = null; }
                if (op != null) { op.isDone = true; op.progress = 1; }
                if (!initialised) { initialised = true; RunInitialisers(); }
            }
        }
        internal static bool Unload(string name) {
            foreach (var g in objects.Where(g => g.transform._parent is null && !g.asset && g.sceneName == name).ToArray()) Destroy(g, 0);
            return SceneIndex(name) >= 0;
        }
        internal static Scene ActiveScene => new Scene { name = activeScene };
        static MethodInfo[] initialisers; // the program's set does not change between Resets
        // [RuntimeInitializeOnLoadMethod] in loaded assemblies that use the stand-in; after the first scene's Awake/OnEnable.
        static void RunInitialisers() {
            foreach (var mi in initialisers ??= FindInitialisers()) Call(null, mi);
        }
        static MethodInfo[] FindInitialisers() {
            var found = new List<MethodInfo>();
            // The player loads every script assembly: the ones the loaded ones reference are loaded here too.
            var loaded = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var name in loaded.SelectMany(a => a.GetReferencedAssemblies()).ToArray())
                if (!loaded.Any(a => a.GetName().Name == name.Name)) try { Assembly.Load(name); } catch (IOException) { }
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Stubs"))) {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var mi in types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                    if (mi.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)) && !mi.ContainsGenericParameters) found.Add(mi);
            }
            return found.ToArray();
        }
    }
}
