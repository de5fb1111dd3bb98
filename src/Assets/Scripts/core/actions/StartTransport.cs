/*
 * Starts a transport for the given ware type.
 */
using System;

using drataVio.models;

namespace drataVio.core.actions
{
	public sealed class StartTransport : AbstractUpdate<DefaultResult>
	{
		public StartTransport(String wareType)
			: base("startTransport")
		{
			AddField("wareType", wareType);
		}
	}
}
