/*
 * Submits one receipt string to the server, expecting only the default result.
 */
using System;

using Newtonsoft.Json;

using drataVio.models;

namespace drataVio.core.actions
{
	public class PayApplePayment : AbstractUpdate<DefaultResult>
	{
		public PayApplePayment(String receipt)
			: base("payApplePayment")
		{
			AddField("receipt", receipt);
		}
	}
}
