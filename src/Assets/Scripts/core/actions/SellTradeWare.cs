/*
 * Sells the trade ware of the given type.
 */
using System;

using drataVio.models;

namespace drataVio.core.actions
{
	public sealed class SellTradeWare : AbstractUpdate<DefaultResult>
	{
		public SellTradeWare(String wareType)
			: base("sellTradeWare")
		{
			AddField("wareType", wareType);
		}
	}
}
