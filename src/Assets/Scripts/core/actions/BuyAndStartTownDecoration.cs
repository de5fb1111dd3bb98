/*
 * Requests buying and starting a town decoration, throwing ArgumentException for an id absent from
 * Models.con.townDecorations.
 */
using drataVio.models;
using UnityEngine.Analytics;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class BuyAndStartTownDecoration : AbstractUpdate<DefaultResult> {
		public BuyAndStartTownDecoration(int id) : base("buyAndStartTownDecoration") {
			if (!Models.con.townDecorations.ContainsKey(id)) {
				throw new System.ArgumentException("id = " + id);
			}
			AddField("id", id);
		}
	}
}
