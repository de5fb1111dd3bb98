/*
 * Defines basic user profile data, an extended form with the extra fields a profile page needs,
 * and extension helpers for rank, group text and opening a profile. Opening a profile uses the
 * cached Models.user for the player and fetches any other user with GetUser.
 */
using System.Collections.Generic;
using drataVio.models.types;
using prefabs;
using drataVio.core.actions;
using scene.ui;

namespace drataVio.models.profiles
{
    public class UserProfile : IUserProfile
    {
        public string name { get; set; }
        public string image { get; set; }
        public void Accept(IProfileView view) { view.Visit(this); }
        public int userID { get; set; }
        public int rank { get; set; }
        public IGroupProfile group { get; set; }
        public int groupRank { get; set; }
        public string bike { get; set; }
    }
    
    public class UserProfileable : UserProfile, IUserProfileable
    {
        public List<Achievement> latestAchievements { get; set; }
        public string friendStatus { get; set; }
        public int iteration { get; set; }
        public List<int> townDecorations { get; set; }
        public List<string> builtBuildings { get; set; }

        /// <summary>
        /// Explicit implementation forwards to the inherited bike property, so both interfaces see
        /// one value.
        /// </summary>
        string IUserProfileable.bike {
            get { return bike; }
            set { bike = value; }
        }
    }

    public static class UserHelpers {
        public static bool IsMyUser(this IUserProfile user) { return user.userID == Models.user.userID; }
        public static UnityEngine.Sprite RankIcon(this IUserProfile user) {
            return Models.con.GetRankSprite(user.rank);
        }

        public static string RankText(this IUserProfile user) {
            // Rank 5 reads the localization key "rank_5".
            return Models.i18n.Get(string.Format("rank_{0}", user.rank));
        }

        public static string GroupText(this IUserProfile user) {
            // Users without a group get the localized "profile.noGroup" text; others get the
            // group's tag and name.
            return user.group == null ? Models.i18n.Get("profile.noGroup") : user.group.GroupText();
        }
        public static void DisplayProfile(this IUserProfile user) {
            DisplayProfile(user.userID);
        }

        public static void DisplayProfile(int userID) {
            // IDs of zero or below are ignored; the player's own ID shows Models.user directly,
            // which works because User also implements IUserProfileable.
            if (userID <= 0) return;

            if (Models.user.userID == userID) {
                ShowProfileWindow(Models.user);
            } else {
                new GetUser(userID).Run(result => ShowProfileWindow(result.user));
            }
        }
        public static void ShowProfileWindow(IUserProfileable user) { UiController.overlay.fullscreenWindow.Show<prefabs.profile.ProfilePagesController>("profile", fw => { fw.ShowProfile(user); }); }
    }
}
