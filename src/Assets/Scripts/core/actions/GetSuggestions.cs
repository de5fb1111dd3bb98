/*
 * Requests profile suggestions for a search term while leaving out chosen participants. The
 * excluded participants are sent as one JSON field that splits them into user ID and group ID
 * lists.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using drataVio.models.profiles;
using drataVio.models.messaging;

namespace drataVio.core.actions
{
	public sealed class GetSuggestions : AbstractUpdate<GetSuggestions.Result>
	{
		public GetSuggestions(String searchTerm, IEnumerable<Recipient> excludedParticipants) : base("getSuggestions", HttpMethod.Get, null)
		{
			AddField("name", searchTerm);
			AddField("excluded", JsonConvert.SerializeObject(new Exclude(excludedParticipants)));
		}

		private class Exclude
		{
			public List<int> user = new List<int>();
			public List<int> group = new List<int>();

			/// <summary>
			/// A recipient whose type is exactly "user" goes to the user list, and every other type
			/// goes to the group list. For example, user 5 and group 9 serialize as
			/// {"user":[5],"group":[9]}.
			/// </summary>
			public Exclude(IEnumerable<Recipient> excludedParticipants)
			{
				foreach (var p in excludedParticipants)
					if (p.type == "user")
						user.Add(p.id);
					else
						group.Add(p.id);
			}
		}

		public class Result : DefaultResult
		{
			public List<IProfile> suggestions;
		}
	}
}
