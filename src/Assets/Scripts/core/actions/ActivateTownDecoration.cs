/*
 * Requests activation of a town decoration by id, throwing ArgumentException when
 * Models.con.townDecorations has no such id, before the field is added.
 */
using drataVio.models;
using UnityEngine.Analytics;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class ActivateTownDecoration : AbstractUpdate<DefaultResult> {
		public ActivateTownDecoration(int id) : base("activateTownDecoration") {
			if (!Models.con.townDecorations.ContainsKey(id)) {
				throw new System.ArgumentException("id = " + id);
			}
			AddField("id", id);
		}
	}
}
