/*
 * Requests finishing the entry of Models.town.next with the given id. The entry is looked up in
 * the constructor, so the success analytics use that entry object rather than a lookup made after
 * the reply. The analytics report the entry's class, its type and its completion coin price.
 */
using drataVio.models;
using UnityEngine.Analytics;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class FinishNext : AbstractUpdate<DefaultResult> {
		private readonly Town.NextEntry _next;

		public FinishNext(int nextID) : base("finishNext") {
			_next = Models.town.next[nextID];
			AddField("nextID", nextID);
		}

		protected override void OnSuccess(DefaultResult result) {
			Analytics.CustomEvent("finishNext", new System.Collections.Generic.Dictionary<string, object> {
				{ "userID", Models.user.userID },
				{ "class", _next.clazz },
				{ "type", _next.type },
				{ "price", _next.GetCompletionCoins() }
			});
		}
	}
}
