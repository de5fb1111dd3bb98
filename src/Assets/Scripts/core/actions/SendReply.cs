/*
 * Posts a reply into an existing thread, identified by its threadID. The thread's posts come back
 * in the result.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using drataVio.models.messaging;

namespace drataVio.core.actions
{
	public sealed class SendReply : AbstractUpdate<SendReply.Result>
	{
		public SendReply(Thread thread, String message, String replyAs) :
			base("sendReply")
		{
			AddField("message", message);
			AddField("replyAs", replyAs);
			AddField("threadID", thread.threadID);
		}

		public class Result : DefaultResult
		{
			public List<Post> thread;
		}
	}
}
