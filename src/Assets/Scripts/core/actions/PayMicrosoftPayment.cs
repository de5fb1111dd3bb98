/*
 * Submits one receipt string in the receipt field, expecting only the default result.
 */
using System;

using Newtonsoft.Json;

using drataVio.models;

namespace drataVio.core.actions
{
	public class PayMicrosoftPayment : AbstractUpdate<DefaultResult>
	{
		public PayMicrosoftPayment(String receipt)
			: base("payApplePayment")
		{
			AddField("receipt", receipt);
		}
	}
}
