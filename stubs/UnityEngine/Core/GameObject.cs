// Stand-in for UnityEngine's GameObject (Unity engine): components, activation, tag and layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// GameObject holds its components, with the Transform first, and its activation; SetActive and
    /// AddComponent hand behaviours to Engine's lifecycle, and the lookups and SendMessage walk the
    /// components and the transform tree.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object {
        internal List<Component> components = new List<Component>();
        internal bool self = true, asset;
        internal string sceneName;
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws for a tag not defined
        /// in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is accepted as a layer here, unlike Unity, which logs an error for a value
        /// outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform._parent is null || transform._parent.gameObject.activeInHierarchy);
        internal bool Live => !destroyed && activeInHierarchy && !transform.root.gameObject.asset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) {
            this.name = name;
            sceneName = Engine.sceneForNew;
            Engine.objects.Add(this);
            transform = (Transform)Engine.New(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform), this);
            foreach (var t in components) AddComponent(t);
        }

        public void SetActive(bool value) {
            if (self == value) return;
            self = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t) {
            if (typeof(Transform).IsAssignableFrom(t)) {
                if (t.IsInstanceOfType(transform)) return transform;
                // RectTransform takes the place of the plain Transform, as in Unity.
                var o = transform;
                var n = (Transform)Activator.CreateInstance(t);
                n.gameObject = this;
                n.CopyFrom(o);
                n._parent = o._parent;
                if (!(o._parent is null)) o._parent.children[o._parent.children.IndexOf(o)] = n;
                n.children = o.children;
                foreach (var c in n.children) c._parent = n;
                o.destroyed = true;
                components[0] = transform = n;
                return n;
            }
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.type.IsAbstract && GetComponent(r.type) == null) AddComponent(r.type);
            var comp = Engine.New(t, this);
            if (comp is MonoBehaviour m) Engine.RefreshOne(m);
            return comp;
        }

        public T GetComponent<T>() {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var l = new List<T>();
            Collect(l, includeInactive);
            return l.ToArray();
        }
        void Collect<T>(List<T> l, bool inactive) {
            if (!inactive && !activeInHierarchy) return;
            l.AddRange(components.OfType<T>());
            foreach (var c in transform.children) c.gameObject.Collect(l, inactive);
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type t) {
            for (var x = transform; !(x is null); x = x._parent)
                if (x.gameObject.activeInHierarchy && x.gameObject.GetComponent(t) is Component c) return c;
            return null;
        }

        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
            if (!activeInHierarchy) return;
            bool got = false;
            foreach (var m in components.OfType<MonoBehaviour>().ToArray()) {
                var mi = Engine.Method(m.GetType(), method);
                if (mi != null) { got = true; Engine.Call(m, mi, value); }
            }
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver on " + name);
        }
        public bool CompareTag(string t) => tag == t;

        // Active scene object by name, or by path "root/child/...".
        public static GameObject Find(string name) {
            if (!name.Contains('/')) return Engine.objects.FirstOrDefault(g => g.name == name && g.Live);
            var p = name.TrimStart('/').Split(new[] { '/' }, 2);
            return Engine.objects.Where(g => g.name == p[0] && g.transform._parent is null && g.Live)
                .Select(g => g.transform.Find(p[1])).FirstOrDefault(t => t && t.gameObject.activeInHierarchy)?.gameObject;
        }
    }
}
