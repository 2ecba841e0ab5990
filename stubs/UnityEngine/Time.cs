// Stand-in for the Unity engine: Time (follows the frames the host steps).
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_unscaledTime;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get { return (float)s_time; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // The step is not capped here, whereas Unity limits deltaTime to
            // Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            s_time += deltaTime;
            s_unscaledTime += dt;
        }

        internal static void Reset()
        {
            s_time = s_unscaledTime = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
