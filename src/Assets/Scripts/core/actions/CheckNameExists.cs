/*
 * Sends a user name as the field "name"; the reply adds flags telling whether the name exists and
 * whether credentials exist.
 */
using UnityEngine;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public class CheckNameExists : AbstractUpdate<CheckNameExists.CheckNameExistsResult> {
		public CheckNameExists(string username) : base("checkNameExists") {
			AddField("name", username);
		}

		public class CheckNameExistsResult : DefaultResult {
			public bool nameExists;
			public bool credentialsExist;
		}
	}
}
