/*
 * Full-screen prompt where the player picks a username or switches to a credential login. While
 * enabled it listens for user changes: a user without a name gets a default name in the input, and
 * a user with one closes the window. Each edit checks whether the trimmed name is taken once it
 * reaches the minimum length. Confirming, or ending an uncancelled edit, submits the name through
 * ModifyUser.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using drataVio.i18n;
using drataVio.core;
using drataVio.models;
using scene.ui;
using scene.audio;
using drataVio.core.actions;

namespace prefabs {
	public class NameOrLogin: FullscreenWindow {
		public InputField input;
		public GameObject usernameTakenError;
		public GameObject hintContainer;
		public Text hintText;

		private void Awake() {
			input.keyboardType = TouchScreenKeyboardType.Default;
			input.inputType = InputField.InputType.AutoCorrect;
			input.shouldHideMobileInput = false;
		}

		void OnEnable() {
			HandleHasFacebook();

			// Paired with the removal in OnDisable so that a hidden window stops reacting to user
			// changes.
			ChangeEventSource<User>.Changed += OnUserChanged;
		}

		void OnDisable() {
			ChangeEventSource<User>.Changed -= OnUserChanged;
		}

		void OnUserChanged (object sender, ChangedArgs<User> e) {
			// The suggested name is the localized word for soldier followed by the user's ID.
			if (String.IsNullOrEmpty(e.Now.name))
				input.text = String.Format("{0} {1}", Models.i18n.Get("soldier"), Models.user.userID);
			else
				UiController.overlay.HideFullscreen();
		}

		private void HandleHasFacebook() {
			if (FacebookHelper.IsLoggedIn())
				FacebookHelper.GetAccessToken((accessToken) => {
				});
		}

		public void OnUsernameValueChanged() {
			usernameTakenError.SetActive(false);

			// The error is cleared first, so a name too short to check never keeps showing an
			// older result.
			if (input.text.Trim().Length >= User.USERNAME_MIN_LENGTH) {
				new CheckNameExists(input.text.Trim()).Run((result) => {
					usernameTakenError.SetActive(result.nameExists);

					// The hint depends on whether the taken name also has login credentials: the
					// login hint if so, the register hint otherwise.
					hintContainer.SetActive(result.nameExists);
					if (result.nameExists)
						hintText.text = result.credentialsExist ? Models.i18n.Get("hintLoginWithExistingAccount") : Models.i18n.Get("hintRegisterWithExistingAccount");
				});
			}
		}

		public void OnUsernameContinueClicked() {
			string newName = input.text.Trim();

			// Both bounds are checked on the trimmed text, which is also what gets submitted.
			if (newName.Length < User.USERNAME_MIN_LENGTH || newName.Length > User.USERNAME_MAX_LENGTH) {
				Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("username.minLengthError"));
				return;
			}

			new ModifyUser("name", newName).Run();
		}

		/// <summary>
		/// Lets the keyboard's finish action act as the continue button. A cancelled edit submits
		/// nothing.
		/// </summary>
		public void OnEndEdit() {
			if (!input.wasCanceled)
				OnUsernameContinueClicked();
		}

		public void OnLoginWithAccountClicked() {
			UiController.overlay.ShowFullscreen("loginWithCredentials");
		}
	}
}
