/*
 * Loads the posts of one message thread, sending the thread ID and the readAs identity as fields.
 */
using System.Collections.Generic;

using drataVio.models.messaging;

namespace drataVio.core.actions
{
	public sealed class GetThread : AbstractUpdate<GetThread.Result>
	{
		public GetThread(int threadID, string readAs)
			: base("getThread", HttpMethod.Get)
		{
			AddField("threadID", threadID);
			AddField("readAs", readAs);
		}

		public class Result : DefaultResult
		{
			public List<Post> thread;
		}
	}
}
