/*
 * Searches users by name and returns the hits as a list of UserProfileable entries.
 */
using System;
using System.Collections.Generic;
using Assets.scripts.models;
using drataVio.models.profiles;

namespace drataVio.core.actions
{
	public sealed class SearchUsers : AbstractUpdate<SearchUsers.Result>
	{
		public SearchUsers(String searchTerm)
			: base("searchUsers")
		{
			AddField("name", searchTerm);
		}

		#region Result

		public class Result : DefaultResult
		{
			public List<UserProfileable> users;
		}

		#endregion
	}
}
