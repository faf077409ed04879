// Stand-in for UnityEngine's Input (Unity engine): keys, mouse buttons (KeyCode.Mouse0 + n) and touch count set by the host.
using System.Collections.Generic;

namespace UnityEngine {
    public enum KeyCode {
        None = 0, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119, X = 120,
        UpArrow = 273, DownArrow = 274, Menu = 319, Mouse0 = 323
    }

    public static class Input {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), once = new HashSet<KeyCode>(),
            nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>(), nextOnce = new HashSet<KeyCode>();

        public static int touchCount { get; set; }
        public static Vector3 mousePosition { get; set; }
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);

        // Host side: a key (or KeyCode.Mouse0 + n) down for the coming frame only.
        public static void PressKey(KeyCode key) { nextDown.Add(key); nextOnce.Add(key); }
        // Host side: hold or release a key from the coming frame on.
        public static void SetKey(KeyCode key, bool held) => (held ? nextDown : nextUp).Add(key);
        public static void SetMouseButton(int button, bool held) => SetKey(KeyCode.Mouse0 + button, held);

        internal static void Begin() {
            nextDown.ExceptWith(held);
            (down, nextDown) = (nextDown, down);
            (once, nextOnce) = (nextOnce, once);
            held.UnionWith(down);
            held.ExceptWith(nextUp);
            nextUp.Clear();
        }
        internal static void End() {
            held.ExceptWith(once);
            once.Clear();
            down.Clear();
        }
        internal static void Reset() {
            foreach (var s in new[] { held, down, once, nextDown, nextUp, nextOnce }) s.Clear();
            touchCount = 0;
            mousePosition = default;
        }
    }
}
