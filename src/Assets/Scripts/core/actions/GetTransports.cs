/*
 * Fetches the transport history for one ware type. Each entry holds a result string, an amount and
 * a timestamp.
 */
using System;
using System.Collections.Generic;

using drataVio.models;

namespace drataVio.core.actions
{
	public sealed class GetTransports : AbstractUpdate<GetTransports.Result>
	{
		public GetTransports(string wareType) : base("getTransports", HttpMethod.Get)
		{
			AddField("wareType", wareType);
			// The locally held unread flag for this ware type is read when the request is built.
			// That means Models.map.transports must already have an entry for the type.
			AddField("hasUnreadTransports", Models.map.transports[wareType].hasUnreadTransports);
		}

		#region TransportEntry

		public sealed class TransportEntry
		{
			public string result;
			public int amount;
			public DateTime dt;
		}

		#endregion

		#region Result

		public sealed class Result : DefaultResult
		{
			public List<TransportEntry> transports;
		}

		#endregion
	}
}
