/*
 * Shows the user's number of unread battles on its menu button.
 */
using drataVio.models;

namespace prefabs
{
    public class BattleBubble : Bubble
    {
        protected override int GetCount()
        {
            return Models.user.numUnreadBattles;
        }
    }
}
