/*
 * Requests buying and starting units of a class, sending the class's ToString name and the count.
 * A negative count throws ArgumentException, while zero is accepted. On success it sends analytics
 * with the user id and the unit class.
 */
using drataVio.models;
using UnityEngine.Analytics;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public class BuyAndStartUnits : AbstractUpdate<DefaultResult> {
		private readonly UnitClass _unitClass;

		public BuyAndStartUnits(UnitClass clazz, int num) : base("buyAndStartUnits") {
			if (num < 0) {
				throw new System.ArgumentException("num = " + num);
			}
			_unitClass = clazz;
			AddField("class", clazz.ToString());
			AddField("num", num);
		}

		protected override void OnSuccess(DefaultResult result) {
			Analytics.CustomEvent("buyAndStartUnits", new System.Collections.Generic.Dictionary<string, object> {
				{ "userID", Models.user.userID },
				{ "unitClass", _unitClass.ToString() },
			});
		}
	}
}
