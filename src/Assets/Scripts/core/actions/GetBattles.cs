/*
 * Fetches the battle list with an HTTP GET, sending hasUnreadBattles as "1" when the user has
 * unread battles and "0" otherwise. Each entry gives id, end time, role, result, group-war flag,
 * opponent and revenge id.
 */
using System;
using System.Collections.Generic;
using drataVio.models;
using drataVio.models.profiles;

namespace drataVio.core.actions {
	public class GetBattles : AbstractUpdate<GetBattles.Result> {
		public GetBattles() : base("getBattles", HttpMethod.Get) {
			AddField("hasUnreadBattles", Models.user.numUnreadBattles > 0);
		}

		public sealed class BattleEntry {
			public int battleID;
			public DateTime dtEnd;
			public string role;
			public string result;
			public bool isGroupWar;
			public IProfile opponent;
			public int revengeID;
		}

		public sealed class Result : DefaultResult {
			public List<BattleEntry> battles;
		}
	}
}
