/*
 * Requests a new opponent for a sector id. On success it sends analytics with the user id and the
 * sector change coin cost, which comes from the constants, not from the reply.
 */
using drataVio.models;
using UnityEngine.Analytics;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class ChangeOpponent : AbstractUpdate<DefaultResult> {
		public ChangeOpponent(int sectorID) : base("changeOpponent") {
			AddField("sectorID", sectorID);
		}

		protected override void OnSuccess(DefaultResult result) {
			Analytics.CustomEvent("changeOpponent", new System.Collections.Generic.Dictionary<string, object> {
				{ "userID", Models.user.userID },
				{ "coins", Models.con.game.sectorChangeCoins }
			});
		}
	}
}
