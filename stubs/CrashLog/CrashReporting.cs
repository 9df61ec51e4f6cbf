// Stand-in for Unity's crash log service (UnityEngine.CrashLog.CrashReporting): it holds what it was started with;
// there is no crash server to report to.
namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static bool IsInitialized { get; private set; }
        public static string ProjectId { get; private set; }
        public static string Version { get; private set; }

        public static void Init(string projectId, string version, string userId)
        {
            IsInitialized = true;
            ProjectId = projectId;
            Version = version;
        }
    }
}
