/*
 * Requests the details of one group war by its ID and describes the reply: the two sides' point
 * totals and hall-of-fame points, plus per-member stats. Helper methods judge the outcome and pick
 * standout members from both rosters together. All helpers read the deserialized fields, so they
 * only give useful answers after the result has been filled in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using drataVio.models.profiles;

namespace drataVio.core.actions
{
    public class GetGroupWarInfo : AbstractUpdate<GetGroupWarInfo.Result>
    {
        public GetGroupWarInfo(int warID)
            : base("getGroupWarInfo", HttpMethod.Get, null)
        {
            AddField("warID", warID);
        }

        #region Result

        public class Result : DefaultResult
        {
            public GroupWarInfo warInfo;
        }

        #endregion

        #region GroupWarInfo

        public class GroupWarInfo
        {
            public int warID;
            public DateTime dtStart;
            public DateTime? dtEnd;
            public GroupProfile opponent;
            public int hofPoints;
            public int opponentHofPoints;
            public int points;
            public int opponentPoints;
            public List<GroupWarMemberStats> members;
            public List<GroupWarMemberStats> opponentMembers;

            /// <summary>
            /// A war counts as won only once it has ended and own points strictly exceed the
            /// opponent's. A tie, or a war that is still running, gives false.
            /// </summary>
            public bool IsVictory()
            {
                return !IsActive() && points > opponentPoints;
            }

            public bool IsActive()
            {
                return !dtEnd.HasValue;
            }

            /// <summary>
            /// Sorts both rosters by points and returns the top entry, and throws if both lists are
            /// empty. OrderByDescending keeps the original order on ties, so an own member beats an
            /// opponent with equal points. The other two pickers work the same way on killed and
            /// ops.
            /// </summary>
            public GroupWarMemberStats GetMVP()
            {
                return allMembers.OrderByDescending(x => x.points).ToList().First();
            }

            public GroupWarMemberStats GetMostDangerous()
            {
                return allMembers.OrderByDescending(x => x.killed).ToList().First();
            }

            public GroupWarMemberStats GetMostActive()
            {
                return allMembers.OrderByDescending(x => x.ops).ToList().First();
            }

            /// <summary>
            /// Builds a fresh list on every read, own members first, then the opponent's members.
            /// The setter ignores any value assigned to it.
            /// </summary>
            public List<GroupWarMemberStats> allMembers
            {
                get
                {
                    return members.Concat(opponentMembers).ToList();
                }
                private set { }
            }
        }

        #endregion

        #region GroupWarMemberStats

        public class GroupWarMemberStats
        {
            public UserProfile profile;
            public int points;
            public int killed;
            public int lost;
            public int ops;
        }

        #endregion
    }
}
