/*
 * Requests deletion of the user. After the reply's models and events have been applied, the
 * success hook quits through Application.Quit.
 */
using UnityEngine;

// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public class DeleteUser : AbstractUpdate<DefaultResult> {
		public DeleteUser() : base("deleteUser") {
		}

		protected override void OnSuccess(DefaultResult result) {
			base.OnSuccess(result);
			Application.Quit();
		}
	}
}
