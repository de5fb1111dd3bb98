/*
 * Shows the user's unread news count as this bubble's number.
 */
using drataVio.models;

namespace prefabs
{
    public class NewsBubble : Bubble
    {
        protected override int GetCount()
        {
            return Models.user.numUnreadNews;
        }
    }
}
