/*
 * Fetches a group profile by id with an HTTP GET, so the group id becomes part of its query
 * identifier.
 */
using Assets.scripts.models;
using drataVio.models;
using prefabs;

namespace drataVio.core.actions {
	public sealed class GetGroup : AbstractUpdate<GetGroup.Result> {
		public GetGroup(int groupID) : base("getGroup", HttpMethod.Get) {
			AddField("groupID", groupID);
		}

		public class Result : DefaultResult {
			public GroupProfileModel group;
		}
	}
}
