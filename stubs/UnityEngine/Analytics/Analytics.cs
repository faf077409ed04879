// Stand-in for UnityEngine.Analytics (Unity Analytics): custom events are recorded in memory, nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics {
    public static class Analytics {
        public static readonly List<(string name, IDictionary<string, object> data)> events =
            new List<(string name, IDictionary<string, object> data)>();

        public static void CustomEvent(string name, IDictionary<string, object> data) { events.Add((name, data)); }
    }
}
