/*
 * Requests deactivation of a town decoration, throwing ArgumentException when
 * Models.con.townDecorations has no such id, before the field is added.
 */
using drataVio.models;
using UnityEngine.Analytics;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class DeactivateTownDecoration : AbstractUpdate<DefaultResult> {
		public DeactivateTownDecoration(int id) : base("deactivateTownDecoration") {
			if (!Models.con.townDecorations.ContainsKey(id)) {
				throw new System.ArgumentException("id = " + id);
			}
			AddField("id", id);
		}
	}
}
