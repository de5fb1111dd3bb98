/*
 * Asks for the current payment offer, which is returned as a Payment.Offer in the result.
 */
using Newtonsoft.Json;

using drataVio.models;

namespace drataVio.core.actions
{
	public sealed class RefreshPayment : AbstractUpdate<RefreshPayment.Result>
	{
		public RefreshPayment()
			: base("refreshPayment")
		{
		}

		public class Result : DefaultResult
		{
			public Payment.Offer offer;
		}
	}
}
