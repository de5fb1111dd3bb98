/*
 * Reports one global chat message to the server by its message ID.
 */
using System;

using drataVio.models.chat;

namespace drataVio.core.actions
{
	public sealed class ReportGlobalChatMessage : AbstractUpdate<DefaultResult>
	{
		public ReportGlobalChatMessage(Int32 messageID)
			: base("reportGlobalChatMessage")
		{
			AddField("messageID", messageID);
		}
	}
}
