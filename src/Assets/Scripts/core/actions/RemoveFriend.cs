/*
 * Removes a friend, sending only the profile's user ID. The reply is parsed with GetUser's result
 * type.
 */
using drataVio.models.profiles;

namespace drataVio.core.actions
{
    public sealed class RemoveFriend : AbstractUpdate<GetUser.Result>
	{
        public RemoveFriend(IUserProfile user)
            : base("removeFriend")
	    {
            AddField("userID", user.userID);
	    }
	}
}
