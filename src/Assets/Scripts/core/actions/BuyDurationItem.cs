/*
 * Requests buying a duration item listed in Models.con.durationItems, throwing ArgumentException
 * for any other type. The type is kept so that, on success, the item's coin value can be read from
 * the constants and sent to analytics with the user id.
 */
using drataVio.models;
using UnityEngine.Analytics;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class BuyDurationItem : AbstractUpdate<DefaultResult> {
		private string _boughtItem;

		public BuyDurationItem(string type) : base("buyDurationItem") {
			if (!Models.con.durationItems.ContainsKey(type)) {
				throw new System.ArgumentException("type = " + type);
			}
			_boughtItem = type;
			AddField("type", type);
		}

		protected override void OnSuccess(DefaultResult result) {
			var item = Models.con.durationItems[_boughtItem];
			Analytics.CustomEvent("buyDurationItem", new System.Collections.Generic.Dictionary<string, object> {
				{ "userID", Models.user.userID },
				{ "itemType", _boughtItem },
				{ "coins", item.coin }
			});
		}
	}
}
