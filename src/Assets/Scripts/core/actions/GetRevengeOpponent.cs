/*
 * Asks for the revenge opponent of a given battle by its battle ID, and receives a Revenge object
 * in the result.
 */
using drataVio.models.profiles;

using Assets.scripts.models;

namespace drataVio.core.actions {
    public class GetRevengeOpponent : AbstractUpdate<GetRevengeOpponent.Result> {
        public GetRevengeOpponent(int battleID)
            : base("getRevengeOpponent", HttpMethod.Get, null) {
            AddField("battleID", battleID);
        }

        #region Result

        public sealed class Result : DefaultResult {
            public Revenge revenge;
        }

        #endregion

    }
}
