// Stand-in for UnityEngine's ScriptableObject (Unity engine): plain data assets.
namespace UnityEngine {
    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Serial.Create(typeof(T));
    }
}
