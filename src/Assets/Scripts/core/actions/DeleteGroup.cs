// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class DeleteGroup : AbstractUpdate<DefaultResult> {
		/// <summary>
		/// Sends no fields beyond the action; no group id is passed.
		/// </summary>
		public DeleteGroup() : base("deleteGroup") {
		}
	}
}
