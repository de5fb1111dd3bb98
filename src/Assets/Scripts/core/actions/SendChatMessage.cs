/*
 * Posts a chat message to a channel. The channel name is sent in the field named type.
 */
using System;

using drataVio.models.chat;

namespace drataVio.core.actions
{
	public sealed class SendChatMessage : AbstractUpdate<DefaultResult>
	{
		public SendChatMessage(String channel, String message)
			: base("sendChatMessage")
		{
			AddField("type", channel);
			AddField("message", message);
		}
	}
}
