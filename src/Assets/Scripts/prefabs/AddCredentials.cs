/*
 * Runs an email entry screen: it styles the input for mobile email typing, fills it and relabels
 * the button from user change events, marks the text red or green by length, and submits it to the
 * server before showing a success dialog.
 */
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs {

public class AddCredentials : FullscreenWindow {

	public InputField emailInput;
	public Text buttonText;

	private void Awake() {
		emailInput.keyboardType = TouchScreenKeyboardType.EmailAddress;
		emailInput.inputType = InputField.InputType.AutoCorrect;
		emailInput.shouldHideMobileInput = false;
	}

	private void OnEnable() {
		// The subscription exists only while the window is enabled, so a hidden window never
		// reacts to user changes.
		User.Changed += OnUserChanged;
	}

	private void OnDisable() {
		User.Changed -= OnUserChanged;
	}

	private void OnUserChanged(object sender, ChangedArgs<User> e) {
		if (string.IsNullOrEmpty(e.Now.email)) {
			buttonText.text = Models.i18n.Get("create");
		} else {
			emailInput.text = Models.user.email;
			buttonText.text = Models.i18n.Get("edit");
		}
	}

	public void OnEmailInputChanged() {
		if (emailInput.text.Length <= 4 || emailInput.text.Length > 64) {
			emailInput.GetComponent<Image>().color = Color.red;
		} else {
			emailInput.GetComponent<Image>().color = Color.green;
		}
	}

	public void OnAddCredentialsClicked() {
		// This is the same length range as the color check, so a red field never submits.
		if (emailInput.text.Length > 4 && emailInput.text.Length <= 64) {
			(new drataVio.core.actions.AddCredentials(emailInput.text)).Run((a) => {
				Dialog.Show(Models.i18n.Get("addCredentialsSuccessfulTitle"), Models.i18n.Get("addCredentialsSuccessfulText"), Models.i18n.Get("ok"));
				UiController.overlay.HideFullscreen();
			});
		}
	}

}

} // namespace prefabs
