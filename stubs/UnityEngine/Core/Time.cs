// Stand-in for UnityEngine.Time: frame time moved by the frame driver (UnityEngine.StandIn.Engine.Step).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// This stub stores any value, while Unity rejects a negative timeScale with an error.
        /// </summary>
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0; timeScale = 1f;
        }
    }
}
