/*
 * Requests buying charges of a booster item listed in Models.con.boosterItems, throwing
 * ArgumentException otherwise; the count is sent as the field "charges". On success it sends
 * analytics with the user id, item type, charge count and the item's coin value, looked up again
 * in the constants.
 */
using drataVio.models;
using UnityEngine.Analytics;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class BuyBoosterItem : AbstractUpdate<DefaultResult> {
		private string _boughtItem;
		private int _num;

		public BuyBoosterItem(string type, int num) : base("buyBoosterItem") {
			if (!Models.con.boosterItems.ContainsKey(type)) {
				throw new System.ArgumentException("type = " + type);
			}
			_boughtItem = type;
			_num = num;
			AddField("type", type);
			AddField("charges", num);
		}

		protected override void OnSuccess(DefaultResult result) {
			var item = Models.con.boosterItems[_boughtItem];
			Analytics.CustomEvent("buyBoosterItem", new System.Collections.Generic.Dictionary<string, object> {
				{ "userID", Models.user.userID },
				{ "itemType", _boughtItem },
				{ "charges", _num },
				{ "coins", item.coin }
			});
		}
	}
}
