// Stand-in for UnityEngine's legacy Animation (Unity engine): clip sets and play state, advanced lazily from Time.time; no curves sampled.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    // Unity's values (Once and Clamp are the same).
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState {
        internal Animation anim;
        internal bool on;
        float t, t0, sp = 1;
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public WrapMode wrapMode;
        public float length => clip ? clip.length : 0;
        public float speed { get => sp; set { time = time; sp = value; } }
        public float time {
            get {
                if (!on) return t;
                float x = t + (Time.time - t0) * sp;
                return Loops ? x : Mathf.Clamp(x, 0, length);
            }
            set { t = value; t0 = Time.time; }
        }
        public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
        bool Loops {
            get {
                var w = wrapMode == WrapMode.Default ? anim.wrapMode : wrapMode;
                return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever;
            }
        }
        // A non-looping state stops once its time reaches the clip's end (its start when played backwards).
        public bool enabled {
            get => on && (Loops || (sp >= 0 ? time < length : time > 0));
            set { time = time; on = value; }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable {
        List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip;
        public WrapMode wrapMode;

        AnimationState Find(string name) {
            var s = states.Find(x => x.name == name);
            if (s == null && clip && clip.name == name) { AddClip(clip, name); s = states[states.Count - 1]; }
            return s;
        }
        public AnimationState this[string name] => Find(name);
        public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();

        public void AddClip(AnimationClip clip, string newName) {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { anim = this, clip = clip, name = newName, wrapMode = clip.wrapMode });
        }
        public void RemoveClip(AnimationClip clip) => states.RemoveAll(s => s.clip == clip);
        public AnimationClip GetClip(string name) => Find(name)?.clip;

        public bool Play() => clip && Play(clip.name);
        // Stops the other states; a state that is not playing starts again from its start.
        public bool Play(string animation) {
            var s = Find(animation);
            // A name with no state gives false without a word here, unlike Unity, which also logs
            // an error that the state could not be found.
            if (s == null) return false;
            foreach (var o in states) if (o != s) o.enabled = false;
            if (!s.enabled) s.time = s.speed < 0 ? s.length : 0;
            s.enabled = true;
            return true;
        }
        public void Stop() {
            foreach (var s in states) { s.enabled = false; s.time = 0; }
        }
        public bool isPlaying => states.Exists(s => s.enabled);
        public bool IsPlaying(string name) => Find(name)?.enabled == true;
    }
}
