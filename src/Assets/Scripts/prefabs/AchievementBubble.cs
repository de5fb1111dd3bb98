/*
 * Shows the user's number of unread achievements on its menu button.
 */
using drataVio.models;

namespace prefabs
{
    public class AchievementBubble : Bubble
    {
        protected override int GetCount()
        {
            return Models.user.numUnreadAchievements;
        }
    }
}
