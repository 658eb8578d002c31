// Stand-in for the engine's Time: each frame of the host lasts 1/60 s of unscaled time; scaled
// time follows timeScale, and fixed steps run every fixedDeltaTime of scaled time.
namespace UnityEngine
{
    public static class Time
    {
        static float frameDelta;
        internal static float fixedAccumulator, levelLoadTime;
        internal static bool inFixedStep;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float timeSinceLevelLoad => time - levelLoadTime;

        internal static void BeginFrame(float unscaled)
        {
            unscaledDeltaTime = unscaled;
            unscaledTime += unscaled;
            frameDelta = unscaled * timeScale;
            time += frameDelta;
        }

        internal static void Reset()
        {
            time = unscaledTime = unscaledDeltaTime = frameDelta = fixedAccumulator = levelLoadTime = 0f;
            timeScale = 1f; fixedDeltaTime = 0.02f; inFixedStep = false;
        }
    }
}
