using System.Collections.Generic;

namespace drataVio
{
    // The last outcome of each action the app performed: the failures with their message, until the action succeeds again.
    public static class Monitoring
    {
        /// <summary>
        /// Keyed by action name; a newer failure overwrites the older message for that action.
        /// </summary>
        private static readonly Dictionary<string, MonitoringMessage> _failedActions = new Dictionary<string, MonitoringMessage>();

        public static void SetActionFailed(string action, MonitoringMessage message)
        {
            _failedActions[action] = message;
        }

        public static void SetActionSuccess(string action)
        {
            // Removing an action with no entry does nothing.
            _failedActions.Remove(action);
        }
    }
}
