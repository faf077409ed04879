// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (Unity engine): lifecycle messages found by reflection.
using System;
using System.Collections;

namespace UnityEngine {
    /// <summary>
    /// Component forwards lookups and messages to its GameObject, Behaviour.enabled re-runs
    /// Engine's lifecycle check when it changes, and MonoBehaviour starts and stops coroutines
    /// through Engine; a coroutine started by a name that no method matches logs an error and
    /// returns null.
    /// </summary>
    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public Component GetComponentInParent(Type t) => gameObject.GetComponentInParent(t);
        public void SendMessage(string method, SendMessageOptions options) => gameObject.SendMessage(method, null, options);
        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            gameObject.SendMessage(method, value, options);
    }

    public class Behaviour : Component {
        internal bool _enabled = true;
        public bool enabled {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour m) Engine.RefreshOne(m); }
        }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, on, started; // Awake called, OnEnable in force, Start called

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) {
            var mi = Engine.Method(GetType(), methodName);
            if (mi != null) return Engine.StartCoroutine(this, (IEnumerator)mi.Invoke(this, null), methodName);
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started");
            return null;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.method == methodName);
        public static void print(object message) => Debug.Log(message);
    }
}
