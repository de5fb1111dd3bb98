// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class FinishTransport : AbstractUpdate<DefaultResult> {
		/// <summary>
		/// Sends a ware type string as the only field besides the action.
		/// </summary>
		public FinishTransport(string wareType) : base("finishTransport") {
			AddField("wareType", wareType);
		}
	}
}
