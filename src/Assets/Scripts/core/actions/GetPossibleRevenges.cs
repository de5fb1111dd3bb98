/*
 * Sends a GET request with no fields, and the reply is parsed with the GetBattles result type.
 */
namespace drataVio.core.actions {
    public class GetPossibleRevenges : AbstractUpdate<GetBattles.Result> {
        public GetPossibleRevenges()
            : base("getPossibleRevenges", HttpMethod.Get, null) {
        }
    }
}
