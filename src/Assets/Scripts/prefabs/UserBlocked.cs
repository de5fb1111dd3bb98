/*
 * Blocked-user screen whose button opens the support page and then quits.
 */
using UnityEngine;

namespace prefabs {
	public class UserBlocked : FullscreenWindow {
		public void OnClick() {
			Application.OpenURL("http://support.example/?productID=210");
			Application.Quit();
		}
	}
}
