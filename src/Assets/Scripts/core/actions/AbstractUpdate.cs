/*
 * Holds constants shared by update actions: a table from type aliases to profile and server-event
 * classes, a binder built from that table, and the Unix epoch in UTC. SocketConnection's JSON
 * settings and AbstractErrorHandler.GetBinder build their binders from this same table.
 */
using System;
using System.Collections.Generic;
using drataVio.core.serverEvent;
using drataVio.models.profiles;

namespace drataVio.core.actions
{
    public abstract class AbstractUpdate
    {
        /// <summary>
        /// Keys must be unique, because the collection initializer uses Add; a duplicate throws
        /// during type initialization.
        /// </summary>
        public static readonly Dictionary<string, Type> DEFAULT_MAPPINGS = new Dictionary<string, Type>
        {
            // profiles
            {"user", typeof (UserProfile)},
            {"userProfile", typeof (UserProfileable)},
            {"group", typeof (GroupProfile)},
            {"npc", typeof (NpcProfile)},
            {"admin", typeof (AdminProfile)},
            // server events
            {"clearMapEvent", typeof (ClearMapEvent)},
            {"groupWarEndEvent", typeof (GroupWarEndEvent)},
            {"achievementEvent", typeof (AchievementEvent)},
            {"rankUpEvent", typeof (RankUpEvent)},
            {"questEvent", typeof (QuestEvent)},
            {"battleStartEvent", typeof (BattleStartEvent)},
            {"battleReportEvent", typeof (BattleReportEvent)},
            {"hasBeenAttackedEvent", typeof (HasBeenAttackedEvent)},
            {"groupJoinedEvent", typeof (GroupJoinedEvent)},
            {"deleteGroupEvent", typeof (DeleteGroupEvent)},
            {"dismissedFromGroupEvent", typeof (DismissedFromGroupEvent)},
            {"transportRazziaEvent", typeof (TransportRazziaEvent)},
            {"transportPatrolEvent", typeof (TransportPatrolEvent)},
            {"unlockUnitEvent", typeof (UnlockUnitEvent)},
            {"groupRankChangedEvent", typeof (GroupRankChangedEvent)},
            {"xmasStarsEvent", typeof (XmasStarEvent)},
            {"xmasRewardEvent", typeof (XmasRewardEvent)},
            {"chatMessageEvent", typeof (ChatMessageEvent)},
            {"modelsEvent", typeof (ModelsEvent)},
            {"unibillClearEvent", typeof (UnibillClearEvent)}
        };

        /// <summary>
        /// Declared after DEFAULT_MAPPINGS because static initializers run in textual order, so the
        /// table already exists when this binder is built.
        /// </summary>
        protected static readonly System.Runtime.Serialization.SerializationBinder DEFAULT_BINDER =
            new Binder(DEFAULT_MAPPINGS);

        /// <summary>
        /// The Unix epoch, marked with DateTimeKind.Utc.
        /// </summary>
        protected static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }
}
