/*
 * Requests a ranking of a chosen kind, optionally for an earlier month, and describes the reply.
 * RankingType is a closed set of shared instances: ToString gives the value sent in the type
 * field, and FromString maps it back. Ranking entries are profiles, and the two rank subclasses
 * add position and score. Their types are handed to the base request under the userRank and
 * groupRank names.
 */
using System;
using System.Collections.Generic;

using drataVio.models.profiles;

namespace drataVio.core.actions
{
    public sealed class GetRanking : AbstractUpdate<GetRanking.Result>
    {
        /// <summary>
        /// Passed to the base constructor with the request. The keys pair the names userRank and
        /// groupRank with the rank profile subclasses declared below.
        /// </summary>
        private static readonly Dictionary<string, Type> ADDITIONAL_MAPPINGS = new Dictionary<string, Type>
        {
            {"userRank", typeof(UserRankProfile)},
            {"groupRank", typeof(GroupRankProfile)}
        };

        /// <summary>
        /// yearMonthIndex defaults to 0 and showPlayerRange to false, and all three fields are
        /// always sent.
        /// </summary>
        public GetRanking(RankingType type, int yearMonthIndex = 0, bool showPlayerRange = false)
            : base("getRanking", HttpMethod.Get, ADDITIONAL_MAPPINGS)
        {
            AddField("type", type.ToString());
            AddField("yearMonthIndex", yearMonthIndex);
            AddField("showPlayerRange", showPlayerRange);
        }

        #region RankingType

        /// <summary>
        /// The constructor is private, so the only instances are the static fields below. Two equal
        /// kinds are therefore the same object and can be compared by reference.
        /// </summary>
        public sealed class RankingType
        {
            public static readonly RankingType BATTLE = new RankingType("battle");
            /// <summary>
            /// HOF and GROUP_HOF are the only kinds for which IsHof returns true.
            /// </summary>
            public static readonly RankingType HOF = new RankingType("hof", true);
            public static readonly RankingType LIBERATION = new RankingType("liberation");
            public static readonly RankingType TOWN = new RankingType("town");
            public static readonly RankingType GROUP = new RankingType("group");
            public static readonly RankingType GROUP_HOF = new RankingType("groupHof", true);

            private readonly string _type;
            private readonly bool _isHof;

            private RankingType(string type, bool isHof = false)
            {
                _type = type;
                _isHof = isHof;
            }

            public bool IsHof()
            {
                return _isHof;
            }

            public override string ToString()
            {
                return _type;
            }

            /// <summary>
            /// Inverse of ToString: each known string returns its shared instance. Any other value,
            /// including null, throws an ArgumentException that names the input.
            /// </summary>
            public static RankingType FromString(string type)
            {
                switch (type)
                {
                    case "battle":
                        return BATTLE;
                    case "hof":
                        return HOF;
                    case "liberation":
                        return LIBERATION;
                    case "town":
                        return TOWN;
                    case "group":
                        return GROUP;
                    case "groupHof":
                        return GROUP_HOF;
                    default:
                        throw new ArgumentException("type = " + type);
                }
            }
        }

        #endregion

        #region GroupRankProfile

        public sealed class GroupRankProfile : GroupProfile
        {
            public int position;
            public int score;
        }

        #endregion

        #region UserRankProfile

        public sealed class UserRankProfile : UserProfile
        {
            public int position;
            public int score;
        }

        #endregion

        #region Result

        /// <summary>
        /// ranking and player hold IProfile values, and yearMonth lists month labels.
        /// </summary>
        public sealed class Result : DefaultResult
        {
            public string type;
            public List<IProfile> ranking;
            public IProfile player;
            public int yearMonthIndex;
            public List<string> yearMonth;
            public bool showPlayerRange;
        }

        #endregion
    }
}
