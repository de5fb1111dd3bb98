/*
 * Searches groups by name through the searchGroups action. Each hit is a group profile extended
 * with a score.
 */
using System;
using System.Collections.Generic;

using drataVio.models;
using drataVio.models.profiles;
using drataVio.core;

using Newtonsoft.Json;

namespace drataVio.core.actions
{
	public sealed class SearchGroup : AbstractUpdate<SearchGroup.Result>
	{
		public SearchGroup(String searchTerm)
			: base("searchGroups")
		{
			AddField("name", searchTerm);
		}

		#region GroupInfo

		public class GroupInfo : GroupProfile
		{
			public Int32 score;
		}

		#endregion

		#region Result

		public class Result : DefaultResult
		{
			public List<GroupInfo> groups;
		}

		#endregion
	}
}
