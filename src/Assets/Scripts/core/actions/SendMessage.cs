/*
 * Sends a message to one or more recipients, with the recipients serialized into one JSON array
 * field. The single-ID constructor first wraps the ID as a user recipient.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using drataVio.models.profiles;
using drataVio.models.messaging;

namespace drataVio.core.actions
{
	public sealed class SendMessage : AbstractUpdate<DefaultResult>
	{
		public SendMessage(Int32 recipient, String message, String writeAs) :
			this(UserIDToRecipientArray(recipient), message, writeAs)
		{
		}

		public SendMessage(IEnumerable<Recipient> recipients, String message, String writeAs) : 
			base("sendMessage")
		{
            AddField("message", message);
			AddField("writeAs", writeAs);
			AddField("recipients", JsonConvert.SerializeObject(recipients));
		}

		/// <summary>
		/// Builds a one-element array; for example, ID 42 becomes one recipient of type user.
		/// </summary>
		private static Recipient[] UserIDToRecipientArray(Int32 userID)
		{
			return new[] { new Recipient(userID, "user") };
		}
	}
}
