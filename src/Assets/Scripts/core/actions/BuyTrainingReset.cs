// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class BuyTrainingReset : AbstractUpdate<DefaultResult> {
		/// <summary>
		/// Sends the reset type under the field name "type" and expects the default result.
		/// </summary>
		public BuyTrainingReset(string resetType) : base("buyTrainingReset") {
			AddField("type", resetType);
		}
	}
}
