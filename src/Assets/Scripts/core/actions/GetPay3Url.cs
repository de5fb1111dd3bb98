/*
 * Requests a URL from the server, which arrives in the result's url field.
 */
namespace drataVio.core.actions {
	class GetPay3Url : AbstractUpdate<GetPay3Url.Result> {
		public GetPay3Url() : base("getPay3Url") {
		}

		public sealed class Result : DefaultResult {
			public string url;
		}
	}
}
