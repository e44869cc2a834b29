// Stand-in for Unity's engine (UnityEngine): Time, game time advanced by EngineLoop in fixed steps.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_unscaled;

        public static float time { get { return (float)s_time; } }
        public static float deltaTime { get; internal set; } = EngineLoop.FrameTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledTime { get { return (float)s_unscaled; } }
        public static float unscaledDeltaTime { get; internal set; } = EngineLoop.FrameTime;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            s_time = s_unscaled = 0;
            deltaTime = unscaledDeltaTime = EngineLoop.FrameTime;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
