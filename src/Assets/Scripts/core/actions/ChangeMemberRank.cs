// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class ChangeMemberRank : AbstractUpdate<DefaultResult> {
		/// <summary>
		/// Sends the member's user id and the new rank value, both as decimal strings.
		/// </summary>
		public ChangeMemberRank(int userID, int newRank) : base("changeMemberRank") {
			AddField("userID", userID);
			AddField("newRank", newRank);
		}
	}
}
