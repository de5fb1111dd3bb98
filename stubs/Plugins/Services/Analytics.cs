// Plain stand-in for Unity Analytics (UnityEngine.Analytics.Analytics), a service that is not here: only the member the game
// calls; a custom event is one log line.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null
                ? string.Empty
                : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value).ToArray());
            Debug.Log("Analytics: " + customEventName + " {" + data + "}");
        }
    }
}
