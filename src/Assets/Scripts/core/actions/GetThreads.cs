/*
 * Loads the list of message threads for the given readAs identity, sent as its only field.
 */
using System.Collections.Generic;

using drataVio.models.messaging;

namespace drataVio.core.actions
{
	public sealed class GetThreads : AbstractUpdate<GetThreads.Result>
	{
		public GetThreads(string readAs)
			: base("getThreads", HttpMethod.Get)
		{
			AddField("readAs", readAs);
		}

		public class Result : DefaultResult
		{
			public List<Thread> threads;
		}
	}
}
