/*
 * Caches the signed-in player's account state and exposes it through the profile interfaces, so
 * the same object can stand wherever another player's profile is shown. Several properties are
 * computed on each read rather than stored: town decorations, built buildings, group data and rank
 * progress come from the decoration inventory, Models.town, Models.group and Models.con. Nested
 * types carry per-user progress for friends, achievements, quests and a seasonal star count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using drataVio.models.profiles;

namespace drataVio.models {
    public sealed class User : ChangeEventSource<User>, IProfile, IUserProfile, IUserProfileable {
        public sealed class Friend : UserProfile {
            public bool online;
            public string status;
            public int iteration;
        }
        public sealed class UserAchievement : drataVio.models.types.Achievement {
            public int progress;
            public int offset;
            public int required;
            public DateTime? dtDone;
        }

        public sealed class UserQuest : drataVio.models.types.Quest {
            public int progress;
            public int required;
        }

        public sealed class XmasEvent {
            public int stars;
            public int starsNeeded;
        }

        public const int USERNAME_MIN_LENGTH = 3;
        public const int USERNAME_MAX_LENGTH = 32;

        public int userID { get; set; }
        public string name { get; set; }
        public string image { get; set; }
        public int rank { get; set; }
        public int rankPoints;
        /// <summary>
        /// Lists the IDs whose inventory flag is true; a new list is built on every read, so edits
        /// to it do not reach the inventory.
        /// </summary>
        public List<int> townDecorations {
            get {
                return townDecorationInventory.Where(e => e.Value).Select(e => e.Key).ToList();
            }
            set { throw new NotImplementedException(); }
        }
        public string email;
        public int coin;
        /// <summary>
        /// Names of town buildings whose level is above zero, rebuilt from Models.town on each
        /// read.
        /// </summary>
        public List<string> builtBuildings {
            get { return Models.town.buildings.Where(e => e.Value.level > 0).Select(e => e.Key).ToList(); }
            set {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns Models.group only when hasGroup holds, so callers get null instead of an empty
        /// group record.
        /// </summary>
        public drataVio.models.profiles.IGroupProfile group {
            get { return hasGroup ? Models.group : null; }
            set { throw new NotImplementedException(); }
        }
        /// <summary>
        /// Looks this user up in Models.group.members by userID; without a group it returns 0 and
        /// skips the lookup.
        /// </summary>
        public int groupRank { get { return hasGroup ? Models.group.members[userID].groupRank : 0; } set { throw new NotImplementedException (); } }
        public int groupID { get { return Models.group.groupID; } set { throw new NotImplementedException (); } }
        public string groupImage { get { return Models.group.image ?? string.Empty; } set { throw new NotImplementedException(); } }
        /// <summary>
        /// A group ID of 0 or less means no group; groupID and groupImage read Models.group without
        /// this check.
        /// </summary>
        public bool hasGroup { get { return Models.group.groupID > 0; } }
        public bool hasEmail;
        public bool hasFacebook;

        public int numUnreadMessages;
        public int numUnreadAchievements;
        public int numUnreadQuests;
        public int numUnreadNews;
        public int numUnreadBattles;
        public List<Friend> friendList;

        public Dictionary<int, UserAchievement> achievements;
        /// <summary>
        /// Up to three achievements with stage above zero, newest dtDone first; LINQ orders a null
        /// dtDone below any date, so those come last.
        /// </summary>
        public List<drataVio.models.types.Achievement> latestAchievements {
            get {
                return achievements.Values.Where(x => x.stage > 0).OrderByDescending(x => x.dtDone).Take(3).Cast<drataVio.models.types.Achievement>().ToList();
            }
            set { throw new NotImplementedException(); }
        }

        public Dictionary<int, UserQuest> quests;

        public Dictionary<string, bool> premiumItems;
        public Dictionary<string, DateTime> durationItems;
        public Dictionary<string, bool> skinItems;
        public Dictionary<string, int> boosterItems;
        public Dictionary<string, bool> settings;
        public Dictionary<int, bool> avatarItems;
        public Dictionary<int, bool> bikeItems;
        public int changeOpponentToken;

        public XmasEvent xmasEvent = null;

        /// <summary>
        /// Returns the key of the first enumerated skin whose flag is true, or "default" when none
        /// is set.
        /// </summary>
        public string currentSkin {
            get {
                foreach (var skin in skinItems) {
                    if (skin.Value) return skin.Key;
                }
                return "default";
            }
        }
        /// <summary>
        /// Percent progress from the highest reached threshold in Models.con.ranks toward the next,
        /// found by scanning from the top. For thresholds [0, 100, 300] and 150 points, index 1
        /// matches and the result is floor(50 / 200 * 100) = 25. Points at or above the last
        /// threshold give 100, as do points below every threshold; 0 points return 0 before any
        /// lookup.
        /// </summary>
        public int rankProgress {
            get {
                if (rankPoints == 0) {
                    return 0;
                }
                var ranks = Models.con.ranks;
                for (int i = ranks.Count - 1; i >= 0; --i) {
                    if (rankPoints >= ranks[i]) {
                        return i + 1 < ranks.Count ? (int) Math.Floor((rankPoints - ranks[i]) / (double)(ranks[i+1] - ranks[i]) * 100) : 100;
                    }
                }
                return 100;
            }
        }
        public string friendStatus { get { return "none"; } set { throw new NotImplementedException(); } }
        public int iteration { get; set; }
        public string bike { get; set; }
        /// <summary>
        /// Counts friend entries whose status is "pending".
        /// </summary>
        public int GetOpenFriendRequests() {
            return friendList.Sum(f => f.status == "pending" ? 1 : 0);
        }
        
        public Dictionary<int, bool> townDecorationInventory;

        public bool hasPlayAccount;

        public bool bannedFromChat = false;

        public Dictionary<string, bool> tutorialSteps;

        public void Accept(drataVio.models.profiles.IProfileView view) { view.Visit(this); }
        /// <summary>
        /// Joining and creating a group both need the church building at level 1 or higher.
        /// </summary>
        public bool CanJoinGroup() { return Models.town.buildings["church"].level > 0; }
        public bool CanCreateGroup() { return Models.town.buildings["church"].level > 0; }
    }
}
