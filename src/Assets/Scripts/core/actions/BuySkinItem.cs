/*
 * Requests buying a skin item listed in Models.con.skinItems, throwing ArgumentException for any
 * other type. On success the stored type is used to read the item's coin value from the constants,
 * which is sent to analytics with the user id.
 */
using drataVio.models;
using UnityEngine.Analytics;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class BuySkinItem : AbstractUpdate<DefaultResult> {
		private string _boughtItem;

		public BuySkinItem(string type) : base("buySkinItem") {
			if (!Models.con.skinItems.ContainsKey(type)) {
				throw new System.ArgumentException("type = " + type);
			}
			_boughtItem = type;
			AddField("type", type);
		}

		protected override void OnSuccess(DefaultResult result) {
			var item = Models.con.skinItems[_boughtItem];
			Analytics.CustomEvent("buySkinItem", new System.Collections.Generic.Dictionary<string, object> {
				{ "userID", Models.user.userID },
				{ "itemType", _boughtItem },
				{ "coins", item.coin }
			});
		}
	}
}
