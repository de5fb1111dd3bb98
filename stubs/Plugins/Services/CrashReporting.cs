// Plain stand-in for Unity's Cloud Diagnostics crash reporting (UnityEngine.CrashLog.CrashReporting), a service that is not here:
// only the member the game calls; Init writes one log line.
namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string cloudProjectId, string appVersion = "", string userMetadata = "")
        {
            Debug.Log("CrashReporting: init " + cloudProjectId + " " + appVersion + " (stand-in: no crash reports are sent)");
        }
    }
}
