// Stand-in for UnityEngine's AudioSource and AudioClip (Unity engine): play state from the clip's length on the unscaled clock; no sound.
namespace UnityEngine {
    public class AudioClip : Object {
        /// <summary>
        /// Settable here; in Unity, AudioClip.length is read-only and comes from the loaded audio
        /// data.
        /// </summary>
        public float length { get; set; }
    }

    public sealed class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        bool on;
        float t, t0, p = 1, shotEnd = float.MinValue;
        static float Now => Time.unscaledTime;
        float Length => clip ? clip.length : 0;
        float Raw => t + (Now - t0) * p;

        public float pitch { get => p; set { time = time; p = value; } }
        public float time {
            get {
                if (!on) return t;
                float x = Raw;
                return Length <= 0 ? 0 : loop ? x % Length : Mathf.Min(x, Length);
            }
            set { t = value; t0 = Now; }
        }
        public bool isPlaying =>
            isActiveAndEnabled && (on && clip && (loop || Raw < Length) || Now < shotEnd);

        public void Play() { time = 0; on = true; }
        public void Stop() { on = false; t = 0; shotEnd = float.MinValue; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) {
            if (clip && p > 0) shotEnd = Mathf.Max(shotEnd, Now + clip.length / p);
        }
    }
}
