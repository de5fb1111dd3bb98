// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class CancelApplication : AbstractUpdate<DefaultResult> {
		/// <summary>
		/// Sends only the group id, which AddField turns into a decimal string.
		/// </summary>
		public CancelApplication(int groupID) : base("cancelApplication") {
			AddField("groupID", groupID);
		}
	}
}
