// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class ClaimXmasReward : AbstractUpdate<DefaultResult> {
		/// <summary>
		/// Sends only the action field and expects the default result.
		/// </summary>
		public ClaimXmasReward() : base("claimXmasReward") { }
	}
}
