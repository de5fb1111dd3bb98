/*
 * Rejects the group application of the user with the given ID.
 */
using drataVio.models.profiles;

namespace drataVio.core.actions
{
    public sealed class RejectApplication : AbstractUpdate<DefaultResult>
    {
        public RejectApplication(int userID)
            : base("rejectApplication")
	    {
            AddField("userID", userID);
	    }
    }
}
