using System;
using System.Collections.Generic;

using drataVio.models;
using drataVio.models.messaging;
using Newtonsoft.Json;

namespace drataVio.core.actions
{
	public sealed class StartBattle : AbstractUpdate<GetBattleInfo.Result>
	{
		public StartBattle(Int32 _sectorID, Dictionary<string, Int32> _units, Dictionary<string, Int32> _positions, List<string> _boosters, Int32 _defenderUserID, Int32 _originalBattleID)
			: base("startBattle")
		{
			AddField("params", JsonConvert.SerializeObject(new { sectorID = _sectorID, units = _units, positions = _positions, boosters = _boosters, defenderUserID = _defenderUserID, originalBattleID = _originalBattleID }));
		}
	}
}
