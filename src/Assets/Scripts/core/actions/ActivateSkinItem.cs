/*
 * Requests activation of a skin item, rejecting with ArgumentException any type not listed in
 * Models.con.skinItems before the field is added.
 */
using drataVio.models;
using UnityEngine.Analytics;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class ActivateSkinItem : AbstractUpdate<DefaultResult> {
		public ActivateSkinItem(string type) : base("activateSkinItem") {
			if (!Models.con.skinItems.ContainsKey(type)) {
				throw new System.ArgumentException("type = " + type);
			}
			AddField("type", type);
		}
	}
}
