/*
 * Holds one battle target: the sector, the opponent's profile, unit counts and positions keyed by
 * string, and a skin name. The first constructor builds a plain target with originalBattleID 0.
 * The second builds one from a Revenge, using the fixed Revenge.SECTOR_ID and keeping the
 * revenge's battle ID.
 */
using System.Collections.Generic;

using drataVio.models.profiles;
using drataVio.models;

using Assets.scripts.models;

namespace battle
{
	public sealed class BattleTargetModel
	{
		public int sectorID { get; private set; }
		public IProfile profile { get; private set; }
		public Dictionary<string, int> units { get; private set; }
		public Dictionary<string, int> positions { get; private set; }
		public string skin { get; private set; }

		public int originalBattleID { get; private set; }
		
		public BattleTargetModel(int sectorID, IProfile profile, Dictionary<string, int> units, 
		                         Dictionary<string, int> positions, string skin)
		{
			// Every target built without a Revenge gets 0 here.
			this.originalBattleID = 0;
			this.sectorID = sectorID;
			this.profile = profile;
			// The dictionaries are stored as given, not copied, so later changes by the caller
			// show up here.
			this.units = units;
			this.skin = skin;
			this.positions = positions;
		}
		
		public BattleTargetModel(Revenge revenge)
		{
			sectorID = Assets.scripts.models.Revenge.SECTOR_ID;
			originalBattleID = revenge.battleID;
			profile = revenge.opponent;
			units = revenge.units;
			positions = revenge.positions;
			skin = revenge.skin;
		}
	}
}
