/*
 * Requests a building upgrade. A type missing from Models.con.buildings throws before any field is
 * added.
 */
using System;

using drataVio.models;

namespace drataVio.core.actions
{
	public sealed class UpgradeBuilding : AbstractUpdate<DefaultResult>
	{
		public UpgradeBuilding(String type) : base("upgradeBuilding")
		{
			if (!Models.con.buildings.ContainsKey(type))
				throw new ArgumentException("type = " + type);

			AddField("type", type);
		}
	}
}
