// Stand-in for DOTween (Demigiant, DG.Tweening): a small tween engine advanced on UnityEngine.Engine.onUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening {
    public delegate void TweenCallback();

    /// <summary>
    /// This stub keeps only five of DOTween's eases. Evaluate's default branch computes the OutQuad
    /// curve, which is also DOTween's default ease.
    /// </summary>
    public enum Ease { Linear, InSine, OutQuad, OutCirc, OutBack }

    public class Tween {
        internal Object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Action begin;         // reads the start value once the delay is over
        internal Action<float> apply;  // sets the value for an eased progress
        internal bool started, alive = true;

        public Tween SetEase(Ease e) { ease = e; return this; }
        public Tween SetDelay(float d) { delay = d; return this; }
        public Tween OnComplete(TweenCallback c) { onComplete = c; return this; }
        public bool IsPlaying() => alive;

        internal void Step(float dt) {
            if (!started) {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                started = true;
                begin();
            }
            elapsed += dt;
            if (elapsed >= duration) Finish();
            else apply(Evaluate(ease, elapsed / duration));
        }

        internal void Finish() {
            if (!started) { started = true; begin(); }
            alive = false;
            apply(1);
            onComplete?.Invoke();
        }

        static float Evaluate(Ease e, float t) {
            switch (e) {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - MathF.Cos(t * MathF.PI / 2);
                case Ease.OutCirc: return MathF.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.OutBack: t -= 1; return t * t * (2.70158f * t + 1.70158f) + 1;
                default: return t * (2 - t);
            }
        }
    }

    /// <summary>
    /// This stub steps its tweens from a static list on Engine.onUpdate. DOTween instead runs them
    /// from a hidden component that it creates the first time it is used.
    /// </summary>
    public static class DOTween {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTween() => Hook();
        static void Hook() { Engine.onUpdate -= Update; Engine.onUpdate += Update; }

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            Make(null, getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);

        internal static Tween Make<T>(Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp) {
            T from = default;
            var t = new Tween { target = target, duration = duration };
            t.begin = () => from = get();
            t.apply = k => set(lerp(from, end, k));
            tweens.Add(t);
            return t;
        }

        // Engine.Reset calls this after clearing onUpdate: the tweens of the old world go, and the frame hook comes back.
        public static void KillAll() { tweens.Clear(); Hook(); }

        internal static void Kill(Object target, bool complete) {
            foreach (var t in tweens.ToArray())
                if (t.alive && ReferenceEquals(t.target, target)) {
                    if (complete) t.Finish(); else t.alive = false;
                }
        }

        static void Update() {
            foreach (var t in tweens.ToArray()) {
                if (!t.alive) continue;
                if ((object)t.target != null && t.target == null) { t.alive = false; continue; }
                // As DOTween's safe mode: a tween whose step throws is killed.
                try { t.Step(Time.deltaTime); } catch (Exception e) { t.alive = false; Debug.LogWarning("DOTween: tween killed: " + e.Message); }
            }
            tweens.RemoveAll(t => !t.alive);
        }
    }

    public static class ShortcutExtensions {
        static Tween V(Object o, Func<Vector3> g, Action<Vector3> s, Vector3 e, float d) =>
            DOTween.Make(o, g, s, e, d, (a, b, k) => a + (b - a) * k);
        static Tween F(Object o, Func<float> g, Action<float> s, float e, float d) =>
            DOTween.Make(o, g, s, e, d, (a, b, k) => a + (b - a) * k);
        static Tween Q(Object o, Func<Quaternion> g, Action<Quaternion> s, Quaternion e, float d) =>
            DOTween.Make(o, g, s, e, d, Quaternion.Slerp);

        public static Tween DOMove(this Transform t, Vector3 end, float d) => V(t, () => t.position, v => t.position = v, end, d);
        public static Tween DOLocalMove(this Transform t, Vector3 end, float d) => V(t, () => t.localPosition, v => t.localPosition = v, end, d);
        public static Tween DOScale(this Transform t, Vector3 end, float d) => V(t, () => t.localScale, v => t.localScale = v, end, d);
        public static Tween DOScale(this Transform t, float end, float d) => DOScale(t, Vector3.one * end, d);

        public static Tween DOMoveZ(this Transform t, float end, float d) =>
            F(t, () => t.position.z, z => { var p = t.position; p.z = z; t.position = p; }, end, d);
        public static Tween DOLocalMoveY(this Transform t, float end, float d) =>
            F(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, end, d);

        public static Tween DOLocalRotate(this Transform t, Vector3 end, float d) => DOLocalRotateQuaternion(t, Quaternion.Euler(end), d);
        public static Tween DOLocalRotateQuaternion(this Transform t, Quaternion end, float d) =>
            Q(t, () => t.localRotation, q => t.localRotation = q, end, d);

        public static Tween DOColor(this Material m, Color end, string property, float d) =>
            DOTween.Make(m, () => m.GetColor(property), c => m.SetColor(property, c), end, d, (a, b, k) => a + (b - a) * k);

        /// <summary>
        /// Both DOKill overloads return nothing in this stub. DOTween's DOKill returns the number
        /// of tweens it killed.
        /// </summary>
        public static void DOKill(this Transform t, bool complete = false) { DOTween.Kill(t, complete); }
        public static void DOKill(this Material m, bool complete = false) { DOTween.Kill(m, complete); }
    }
}
