/*
 * Sends no fields beyond the action, expects GetDuelOpponent.Result and overrides no success hook.
 */
using Assets.scripts.models;

namespace drataVio.core.actions {
	public class ChangeDuelOpponentWithToken : AbstractUpdate<GetDuelOpponent.Result> {
		public ChangeDuelOpponentWithToken() : base("changeDuelOpponentWithToken") {
		}
	}
}
