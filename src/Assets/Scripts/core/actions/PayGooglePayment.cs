/*
 * Submits a receipt JSON string and its signature as two separate fields, expecting only the
 * default result.
 */
using System;

using Newtonsoft.Json;

using drataVio.models;

namespace drataVio.core.actions
{
	public class PayGooglePayment : AbstractUpdate<DefaultResult>
	{
		public PayGooglePayment(String receiptJsonString, String signature)
			: base("payGooglePayment")
		{
			AddField("receiptJsonString", receiptJsonString);
			AddField("signature", signature);
		}
	}
}
