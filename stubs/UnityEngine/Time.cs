// Part of the stand-in for the Unity engine: Time, advanced only when the host steps a frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_time, s_deltaTime, s_realtime;
        internal static int s_frameCount;
        static float s_timeScale = 1f;
        static float s_fixedDeltaTime = 0.02f;

        public static float time { get { return s_time; } }
        public static float deltaTime { get { return s_deltaTime; } }
        public static float realtimeSinceStartup { get { return s_realtime; } }
        public static int frameCount { get { return s_frameCount; } }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0f ? 0f : value; } }
        public static float fixedDeltaTime { get { return s_fixedDeltaTime; } set { s_fixedDeltaTime = value; } }

        internal static void Reset()
        {
            s_time = s_deltaTime = s_realtime = 0f;
            s_frameCount = 0;
            s_timeScale = 1f;
            s_fixedDeltaTime = 0.02f;
        }
    }
}
