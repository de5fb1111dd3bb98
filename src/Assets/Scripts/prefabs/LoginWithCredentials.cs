/*
 * Lets a user log in on this device with a username or email of at least 5 characters. The server
 * sends a device PIN, and the app then moves to PIN entry. Users who already have a PIN can go to
 * PIN entry directly, and a social login passes its access token to the server.
 */
using drataVio.core;
using drataVio.models;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs {

public class LoginWithCredentials : FullscreenWindow {
	private const int MIN_LENGTH = 5;

	public InputField usernameOrEmailInput;
	public GameObject orContainer;
	public GameObject socialLogin;

	private void Awake() {
		usernameOrEmailInput.keyboardType = TouchScreenKeyboardType.Default;
		usernameOrEmailInput.inputType = InputField.InputType.AutoCorrect;
		usernameOrEmailInput.shouldHideMobileInput = false;
	}

	public void OnUsernameOrEmailValueChanged() {
		// Fewer than 5 characters is red. For example, "abcd" is red and "abcde" is green.
		if (usernameOrEmailInput.text.Length < MIN_LENGTH) {
			usernameOrEmailInput.GetComponent<Image>().color = Color.red;
		} else {
			usernameOrEmailInput.GetComponent<Image>().color = Color.green;
		}
	}

	public void OnSendDevicePinClicked() {
		if (usernameOrEmailInput.text.Length >= MIN_LENGTH) {
			(new drataVio.core.actions.SendDevicePin(usernameOrEmailInput.text)).Run((a) => {
				// The PIN screen opens only after the request has succeeded.
				UiController.overlay.ShowFullscreen("enterPin");
			});
		}
	}

	public void OnEnterPinClicked() {
		UiController.overlay.ShowFullscreen("enterPin");
	}

	public void OnFacebookLoginClicked() {
		FacebookHelper.GetAccessToken((accessToken) => {
			// An empty or null token means no login was obtained, so nothing is sent.
			if (!string.IsNullOrEmpty(accessToken)) {
				(new drataVio.core.actions.AddDeviceWithFacebook(accessToken)).Run();
			}
		});
	}

	public void OnCloseClicked() {
		// Closing goes back to the name-or-login screen.
		UiController.overlay.ShowFullscreen("nameOrLogin");
	}
}

} // namespace prefabs
