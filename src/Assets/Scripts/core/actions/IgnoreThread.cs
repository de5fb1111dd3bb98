/*
 * Sets or clears the ignore state of a thread for the given identity. The boolean is sent as 1 or
 * 0 in the ignoreThread field.
 */
using drataVio.models.profiles;

namespace drataVio.core.actions
{
	class IgnoreThread : AbstractUpdate<DefaultResult>
	{
		public IgnoreThread(int threadID, string ignoreAs, bool doIgnore)
			: base("setIgnoreThread")
		{
			AddField("threadID", threadID);
			AddField("ignoreAs", ignoreAs);
			AddField("ignoreThread", doIgnore ? 1 : 0);
		}
	}
}
