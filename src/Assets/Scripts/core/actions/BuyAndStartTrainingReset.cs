// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class BuyAndStartTrainingReset : AbstractUpdate<DefaultResult> {
		/// <summary>
		/// The reset type goes out under the field name "type", not "resetType".
		/// </summary>
		public BuyAndStartTrainingReset(string resetType) : base("buyAndStartTrainingReset") {
			AddField("type", resetType);
		}
	}
}
