// Stand-in for UnityEngine.Analytics (Unity Analytics): custom events are accepted, nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics {
    public static class Analytics {
        public static void CustomEvent(string name, IDictionary<string, object> data) { }
    }
}
