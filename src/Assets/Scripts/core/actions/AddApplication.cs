// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class AddApplication : AbstractUpdate<DefaultResult> {
		/// <summary>
		/// Sends the group id and the application message text as the two request fields.
		/// </summary>
		public AddApplication(int groupID, string message) : base("addApplication") {
			AddField("groupID", groupID);
			AddField("message", message);
		}
	}
}
