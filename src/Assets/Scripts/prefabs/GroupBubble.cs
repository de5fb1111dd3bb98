/*
 * Counts a group's unread messages and applications for its bubble; zero without a group.
 */
namespace prefabs {
	using drataVio.models;
	
	public class GroupBubble : Bubble {
		
		protected override int GetCount() {
			Group group = Models.group;
			if (group == null || !Models.user.hasGroup) {
				return 0;
			}
			return group.numUnreadMessages + group.numUnreadApplications;
		}
	}
}
