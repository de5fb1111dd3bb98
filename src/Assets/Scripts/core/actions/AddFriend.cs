/*
 * Sends the profile's userID and expects a GetUser.Result as the reply.
 */
using drataVio.models.profiles;

namespace drataVio.core.actions {
	public sealed class AddFriend : AbstractUpdate<GetUser.Result> {
		public AddFriend(IUserProfile user) : base("addFriend") {
			AddField("userID", user.userID);
		}
	}
}
