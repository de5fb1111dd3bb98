/*
 * Fetches one battle by id with an HTTP GET, so its fields form a cached query identifier. The
 * reply names the winner and gives both sides as profiles, plus the revenge id and the start and
 * end times. A battle record holds each team's unit counts at start and end, boosters, positions
 * and skin. It also holds medEvac, loot, rank points and per-turn lists of int arrays under a and
 * d.
 */
using System;
using System.Collections.Generic;
using drataVio.models.profiles;
using drataVio.models.types;

namespace drataVio.core.actions {
	public sealed class GetBattleInfo : AbstractUpdate<GetBattleInfo.Result> {
		public GetBattleInfo(int battleID) : base("getBattleInfo", HttpMethod.Get) {
			AddField("battleID", battleID);
		}

		public sealed class BattleTeam {
			public Dictionary<string, int> startUnits;
			public Dictionary<string, int> endUnits;
			public List<string> boosters;
			public Dictionary<string, int> positions;
			public string skin;
		}

		public sealed class Battle {
			public BattleTeam attacker;
			public BattleTeam defender;
			public int medEvac;
			public Ware loot;
			public int rankPoints;
			public List<TurnStruct> turns;
		}
		public struct TurnStruct {
			public List<int[]> a;
			public List<int[]> d;
		}

		public sealed class Result : DefaultResult {
			public int battleID;
			public int sectorID;
			public string winner;
			public int revengeID;
			public IProfile attacker;
			public IProfile defender;
			public Battle battle;
			public DateTime dtStart;
			public DateTime dtEnd;
		}
	}
}
