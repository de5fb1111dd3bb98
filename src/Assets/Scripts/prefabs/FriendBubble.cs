/*
 * Shows open friend requests, counting zero while the friend list is null.
 */
using drataVio.models;

namespace prefabs
{
    public class FriendBubble : Bubble
    {
        protected override int GetCount()
        {
            return Models.user.friendList == null ? 0 : Models.user.GetOpenFriendRequests();
        }
    }
}
