using System;

namespace battle
{
	[Flags]
	public enum BattleReturnFlag
	{
		None = 0,
		RETURN_TO_MAP = 1,
		OPEN_REPORTS = 2,
		RETURN_TO_OVERLAY = 4,
		HIDE_BATTLE_REPORT = 8,

		// other names the callers use for the same values
		MAP = RETURN_TO_MAP,
		Map = RETURN_TO_MAP,
		ENABLE_MAP_CONTROLLER = RETURN_TO_MAP,
		LIST = OPEN_REPORTS,
		Review = OPEN_REPORTS
	}
}
