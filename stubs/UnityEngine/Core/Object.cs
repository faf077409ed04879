// Stand-in for UnityEngine's Object (Unity engine): naming, destroyed-is-null, Instantiate, Destroy, Find.
using System;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// An Object tests false once destroyed and then equals null, as in Unity; Instantiate copies
    /// through Serial, and Destroy and DontDestroyOnLoad hand objects to Engine.
    /// </summary>
    public class Object {
        internal bool destroyed;
        public virtual string name { get; set; } = "";

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        // Copy of a non-GameObject asset (Material, Mesh... override to deep-copy their state).
        protected virtual Object Clone() => (Object)MemberwiseClone();
        internal Object CloneAsset() => Clone();

        public static T Instantiate<T>(T original) where T : Object => (T)Serial.Instantiate(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Serial.Instantiate(original, position, rotation);

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0);
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object obj) {
            var g = obj is Component c ? c.gameObject : obj as GameObject;
            if (g) g.transform.root.gameObject.sceneName = Engine.DontDestroy;
        }
        // Components on active scene objects, as Unity.
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.Live).SelectMany(g => g.components.OfType<T>()).ToArray();
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }
}
