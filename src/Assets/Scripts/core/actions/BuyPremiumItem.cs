/*
 * Requests buying a premium item listed in Models.con.premiumItems, throwing ArgumentException for
 * any other type. The type is kept so that, on success, the item's coin value can be read from the
 * constants and sent to analytics with the user id.
 */
using drataVio.models;
using UnityEngine.Analytics;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class BuyPremiumItem : AbstractUpdate<DefaultResult> {
		private string _boughtItem;

		public BuyPremiumItem(string type) : base("buyPremiumItem") {
			if (!Models.con.premiumItems.ContainsKey(type)) {
				throw new System.ArgumentException("type = " + type);
			}
			_boughtItem = type;
			AddField("type", type);
		}

		protected override void OnSuccess(DefaultResult result) {
			var item = Models.con.premiumItems[_boughtItem];
			Analytics.CustomEvent("buyPremiumItem", new System.Collections.Generic.Dictionary<string, object> {
				{ "userID", Models.user.userID },
				{ "itemType", _boughtItem },
				{ "coins", item.coin }
			});
		}
	}
}
