// Stand-in for UnityEngine's Time (Unity engine): simulated clock advanced by Engine.Frame; real time is the unscaled clock.
namespace UnityEngine {
    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        /// <summary>
        /// deltaTime is not capped here, unlike Unity's, which maximumDeltaTime limits.
        /// </summary>
        internal static void Advance(float dt) {
            frameCount++;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void Reset() {
            deltaTime = time = unscaledTime = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
