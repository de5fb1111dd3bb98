/*
 * Removes the user with the given ID from the group.
 */
using drataVio.models.profiles;

namespace drataVio.core.actions
{
    public sealed class RemoveMember : AbstractUpdate<DefaultResult>
	{
        public RemoveMember(int userID)
            : base("removeMember")
	    {
			AddField("userID", userID);
	    }
	}
}
