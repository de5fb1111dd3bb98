namespace prefabs {
	using drataVio.models;
	
	/// <summary>
	/// The bubble on the menu button: the sum of the counts the menu page shows on its own bubbles.
	/// </summary>
	public class MenuBubble : Bubble {
		
		protected override int GetCount() {
			User user = Models.user;
			// friendList may still be null. In that case requests count as zero and
			// GetOpenFriendRequests is not called.
			int friendRequests = user.friendList == null ? 0 : user.GetOpenFriendRequests();
			return user.numUnreadAchievements
				+ user.numUnreadQuests
				+ user.numUnreadMessages
				+ user.numUnreadBattles
				+ user.numUnreadNews
				+ friendRequests;
		}
	}
}
