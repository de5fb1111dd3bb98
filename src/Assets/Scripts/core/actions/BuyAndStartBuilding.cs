/*
 * Requests buying and starting a building type listed in Models.con.buildings, throwing
 * ArgumentException otherwise. On success it sends analytics with the user id, the type and a
 * target level one above the town building's level. That level is read after the reply's models
 * have been stored.
 */
using drataVio.models;
using UnityEngine.Analytics;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class BuyAndStartBuilding : AbstractUpdate<DefaultResult> {
		private string _buildingType;

		public BuyAndStartBuilding(string type) : base("buyAndStartBuilding") {
			if (!Models.con.buildings.ContainsKey(type)) {
				throw new System.ArgumentException("type = " + type);
			}
			_buildingType = type;
			AddField("type", type);
		}

		protected override void OnSuccess(DefaultResult result) {
			var building = Models.town.buildings[_buildingType];
			Analytics.CustomEvent("buyAndStartBuilding", new System.Collections.Generic.Dictionary<string, object> {
				{ "userID", Models.user.userID },
				{ "building", _buildingType },
				{ "targetLevel", building.level + 1 }
			});
		}
	}
}
