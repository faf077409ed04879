// Stand-in for UnityEngine's coroutine and yield types (Unity engine): run by Engine's frame loop.
using System.Collections;

namespace UnityEngine {
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    // A scene load in progress; it holds at 0.9 until allowSceneActivation, then completes at the end of a frame.
    public class AsyncOperation : YieldInstruction {
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; } = 0.9f;
    }
}
