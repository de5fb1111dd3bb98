/*
 * Unloads the transport of the given ware type.
 */
using System;

namespace drataVio.core.actions
{
	public sealed class UnloadTransport : AbstractUpdate<DefaultResult>
	{
		public UnloadTransport(String wareType)
			: base("unloadTransport")
		{
			AddField("wareType", wareType);
		}
	}
}
