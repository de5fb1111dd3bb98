using drataVio.core;

namespace drataVio
{
    // The status part of an answer, as App's request monitoring reads it.
    public class StatusResult
    {
        public DefaultResult result;
        public object balancing;

        /// <summary>
        /// True only when a result exists and its status is exactly "ok"; a missing result counts
        /// as failure.
        /// </summary>
        public bool success
        {
            get { return result != null && result.status == "ok"; }
        }

        public string message
        {
            get { return result == null ? null : result.msg; }
        }

        public string code
        {
            get { return result == null ? null : result.status; }
        }
    }
}
