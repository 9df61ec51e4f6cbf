// Stand-in for UnityEngine.Screen / SystemInfo: a phone-sized portrait screen and an Android device; settable by the player or a test.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        /// <summary>0 when unknown, as on Unity.</summary>
        public static float dpi { get; set; } = 420f;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "StandIn Phone";
        public static string operatingSystem { get; set; } = "Android OS 10 / API-29 (StandIn)";
    }
}
