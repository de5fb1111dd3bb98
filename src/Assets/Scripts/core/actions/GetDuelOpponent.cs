/*
 * Fetches the current duel with an HTTP GET and no extra fields; the reply carries a Duel.
 */
using Assets.scripts.models;
using drataVio.models;

namespace drataVio.core.actions {
	public class GetDuelOpponent : AbstractUpdate<GetDuelOpponent.Result> {
		public GetDuelOpponent() : base("getDuelOpponent", HttpMethod.Get) { }
		public sealed class Result : DefaultResult {
			public Duel duel;
		}
	}
}
