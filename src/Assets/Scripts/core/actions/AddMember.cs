// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class AddMember : AbstractUpdate<DefaultResult> {
		/// <summary>
		/// Sends the user id as the field userID under the action addMember.
		/// </summary>
		public AddMember(int userID) : base("addMember") {
			AddField("userID", userID);
		}
	}
}
