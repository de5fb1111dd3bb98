/*
 * Shows the user's unread quest count as this bubble's number.
 */
using drataVio.models;

namespace prefabs
{
    public class QuestBubble : Bubble
    {
        protected override int GetCount()
        {
            return Models.user.numUnreadQuests;
        }
    }
}
