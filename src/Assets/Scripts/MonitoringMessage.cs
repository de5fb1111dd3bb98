/*
 * Pairs an error code with its message, which ToString joins as "code - message". Monitoring
 * stores these per action.
 */
namespace drataVio
{
    public class MonitoringMessage
    {
        public readonly string code;
        public readonly string message;

        public MonitoringMessage(string code, string message)
        {
            this.code = code;
            this.message = message;
        }

        public override string ToString()
        {
            return code + " - " + message;
        }
    }
}
