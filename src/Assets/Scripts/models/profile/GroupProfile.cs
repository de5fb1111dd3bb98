/*
 * Defines basic group profile data and extension helpers that compare a group with the player's
 * own group in Models.group, format its display name and open its profile page. Role checks first
 * require the player to have a group with a matching group ID, then look at member flags.
 */
using System.Linq;
using drataVio.core.actions;
using Object = UnityEngine.Object;
using prefabs;
using scene.ui;

namespace drataVio.models.profiles
{
    public class GroupProfile : IGroupProfile
    {
        public string name { get; set; }
        public string image { get; set; }
        public void Accept(IProfileView view) { view.Visit(this); }

        public int groupID { get; set; }
        public string tag { get; set; }
        public string bossName { get; set; }
        public int numMembers { get; set; }
    }

    public static class GroupHelpers {
        public static bool IsMyGroup(this IGroupProfile group) {
            return Models.user.hasGroup
                && group.groupID == Models.group.groupID;
        }

        public static bool IsBoss(this IGroupProfile group) { return IsMyGroup(group) && Models.group.GetBossID() == Models.user.userID; }
        
        public static string GroupText(this IGroupProfile group) {
            // With tag "ABC" and name "Foo" this gives "[ABC] Foo"; an empty or null tag leaves a
            // leading space before the name.
            var formatted = string.IsNullOrEmpty(group.tag) ? string.Empty : string.Format("[{0}]", group.tag);
            return string.Format("{0} {1}", formatted, group.name);
        }

        public static void DisplayProfile(this IGroupProfile group) {
            DisplayProfile(group.groupID);
        }

        public static bool CanEditGroup(this IGroupProfile group) {
            if (!IsMyGroup(group)) return false;

            foreach (var member in Models.group.members.Values) {
                if (member.userID == Models.user.userID) {
                    if (member.boss || member.vice) {
                        return true;
                    }
                }
            }
            return false;
        }

        public static int GetBossID(this IGroupProfileable group) {
            // Requires some member with boss set; First throws InvalidOperationException when none
            // exists.
            return group.members.Values.First(v => v.boss).userID;
        }

        public static void DisplayProfile(int groupID) {
            // IDs of zero or below are ignored. The player's own group opens from the cached model
            // without a request; any other group is fetched with GetGroup and shown when the
            // result arrives.
            if (groupID <= 0) return;

            if (Models.user.hasGroup && Models.group.groupID == groupID) {
                UiController.overlay.ShowFullscreen("group");
            } else {
                new GetGroup(groupID).Run(result => UiController.overlay.ShowFullscreen<GroupPagesController>("group",
                    p => p.ShowGroup(result.group)));
            }
        }
    }
}
