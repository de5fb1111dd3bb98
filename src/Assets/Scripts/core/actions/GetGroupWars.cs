/*
 * Fetches the list of the group's wars. Each entry holds the opponent, the start time, an optional
 * end time and both point totals.
 */
using System;
using drataVio.models.profiles;
using System.Collections.Generic;

namespace drataVio.core.actions
{
    public sealed class GetGroupWars : AbstractUpdate<GetGroupWars.Result>
    {
        public GetGroupWars()
            : base("getGroupWars", HttpMethod.Get, null)
        {
        }

        #region Result

        public class Result : DefaultResult
        {
            public List<GroupWarEntry> groupWars;
        }

        #endregion

        #region GroupWarEntry

        public class GroupWarEntry
        {
            public int warID;
            public GroupProfile opponent;
            public DateTime dtStart;
            public DateTime? dtEnd;
            public int points;
            public int opponentPoints;

            /// <summary>
            /// Won means the war has ended (dtEnd is set) and own points are strictly higher. For
            /// example, an ended war at 120 to 120 is not a victory.
            /// </summary>
            public bool IsVictory()
            {
                return dtEnd.HasValue && points > opponentPoints;
            }

            public bool IsActive()
            {
                return !dtEnd.HasValue;
            }
        }
        #endregion
    }
}
