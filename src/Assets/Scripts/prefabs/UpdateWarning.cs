/*
 * Full-screen warning whose title includes the player's localized rank. Its button opens the store
 * page on Android and the game page on Windows, and quits the app everywhere else.
 */
using UnityEngine;
using UnityEngine.UI;
using scene.ui;
using drataVio.i18n;
using scene.audio;
using drataVio.core;
using drataVio.models;

namespace prefabs {
	public class UpdateWarning : FullscreenWindow {
		public Text warningTitle;

        void OnEnable() {
			UiController.InitializedEvent += () => {
				Sound.DEFEAT.Play();
			};

			// The rank's text key is rank_ followed by the user's rank value.
			this.warningTitle.text = Models.i18n.Get("updateWarning.title", new object[] { "rankname", Models.i18n.Get("rank_" + Models.user.rank) });
		}

		public void OnClick() {
			if (Application.platform == RuntimePlatform.Android)
				Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
			else if (Application.platform == RuntimePlatform.WindowsPlayer)
				Models.con.game.OpenExternalSite("gamePage");
			else
				Application.Quit();
		}
	}
}
