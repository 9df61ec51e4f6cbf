// Stand-in for Unity's crash log service (UnityEngine.CrashLog.CrashReporting): there is no crash server to report to,
// so starting it does nothing.
namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string projectId, string version, string userId)
        {
        }
    }
}
