/*
 * Starts a battle by packing sector, units, positions, boosters, defender ID and original battle
 * ID into one JSON params field. The reply uses GetBattleInfo's result type.
 */
using System;
using System.Collections.Generic;

using drataVio.models;
using drataVio.models.messaging;
using Newtonsoft.Json;

namespace drataVio.core.actions
{
	public sealed class StartBattle : AbstractUpdate<GetBattleInfo.Result>
	{
		public StartBattle(Int32 sectorID, Dictionary<string, Int32> units, Dictionary<string, Int32> positions, List<string> boosters, Int32 defenderUserID, Int32 originalBattleID)
			: base("startBattle")
		{
			AddField("params", JsonConvert.SerializeObject(new { sectorID, units, positions, boosters, defenderUserID, originalBattleID }));
		}
	}
}
