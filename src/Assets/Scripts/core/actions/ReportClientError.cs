/*
 * Sends each key and value of the log dictionary as a separate request field; an empty dictionary
 * adds none.
 */
using System;
using System.Collections.Generic;

using drataVio.models.chat;

namespace drataVio.core.actions
{
	public sealed class ReportClientError : AbstractUpdate<DefaultResult>
	{
		public ReportClientError(Dictionary<String, String> log)
			: base("reportClientError")
		{
			foreach (var kvp in log)
				AddField(kvp.Key, kvp.Value);
		}
	}
}
