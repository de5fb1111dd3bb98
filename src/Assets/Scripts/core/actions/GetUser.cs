/*
 * Loads one user's profile by user ID, and the result exposes it as an IUserProfileable.
 */
using Assets.scripts.models;
using drataVio.models.profiles;

namespace drataVio.core.actions
{
	public sealed class GetUser : AbstractUpdate<GetUser.Result>
	{
        public GetUser(int userID)
            : base("getUser", HttpMethod.Get)
		{
            AddField("userID", userID);
		}
        
		public class Result : DefaultResult
		{
			public IUserProfileable user;
		}
	}
}
