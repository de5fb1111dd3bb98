/*
 * Submits an Amazon user ID and receipt ID as two fields, expecting only the default result.
 */
using System;

using Newtonsoft.Json;

using drataVio.models;

namespace drataVio.core.actions
{
	public class PayAmazonPayment : AbstractUpdate<DefaultResult>
	{
		public PayAmazonPayment(String amazonUserID, String receiptID)
			: base("payAmazonPayment")
		{
			AddField("amazonUserID", amazonUserID);
			AddField("receiptID", receiptID);
		}
	}
}
