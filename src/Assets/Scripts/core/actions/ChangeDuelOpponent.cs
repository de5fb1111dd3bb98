/*
 * Requests a new duel opponent, with a reply shaped like GetDuelOpponent's. On success it sends
 * analytics with the user id and the duel change coin cost from the constants.
 */
using Assets.scripts.models;
using drataVio.models;
using UnityEngine.Analytics;

namespace drataVio.core.actions {
	public class ChangeDuelOpponent : AbstractUpdate<GetDuelOpponent.Result> {
		public ChangeDuelOpponent() : base("changeDuelOpponent") {
		}

		protected override void OnSuccess(GetDuelOpponent.Result result) {
			Analytics.CustomEvent("changeDuelOpponent", new System.Collections.Generic.Dictionary<string, object> {
				{ "userID", Models.user.userID },
				{ "coins", Models.con.game.duelChangeCoins }
			});
		}
	}
}
