/*
 * Shows the user's unread message count as this bubble's number.
 */
using drataVio.models;

namespace prefabs
{
    public class MessageBubble : Bubble
    {
        protected override int GetCount()
        {
            return Models.user.numUnreadMessages;
        }
    }
}
