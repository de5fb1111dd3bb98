/*
 * Requests buying a town decoration, rejecting with ArgumentException any id that
 * Models.con.townDecorations does not contain.
 */
using drataVio.models;
using UnityEngine.Analytics;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class BuyTownDecoration : AbstractUpdate<DefaultResult> {
		public BuyTownDecoration(int id) : base("buyTownDecoration") {
			if (!Models.con.townDecorations.ContainsKey(id)) {
				throw new System.ArgumentException("id = " + id);
			}
			AddField("id", id);
		}
	}
}
