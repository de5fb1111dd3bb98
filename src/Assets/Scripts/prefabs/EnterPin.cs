/*
 * Takes a 4-digit PIN on a numeric, masked keyboard and colors the field by its length. When the
 * PIN is complete, it sends the PIN to add this device, refreshes, and then shows a confirmation
 * dialog.
 */
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs {

public class EnterPin : FullscreenWindow {
	private const int PIN_LENGTH = 4;

	public InputField pinInput;

	private void Awake() {
		pinInput.keyboardType = TouchScreenKeyboardType.NumberPad;
		pinInput.inputType = InputField.InputType.Password;
		pinInput.shouldHideMobileInput = false;
	}

	public void OnPinValueChanged() {
		// Only exactly 4 characters count as valid. Shorter or longer input is red.
		if (pinInput.text.Length == PIN_LENGTH) {
			pinInput.GetComponent<Image>().color = Color.green;
		} else {
			pinInput.GetComponent<Image>().color = Color.red;
		}
	}

	public void OnVerifyCodeClicked() {
		if (pinInput.text.Length == PIN_LENGTH) {
			(new drataVio.core.actions.AddDeviceWithPin(pinInput.text)).Run((a) => {
				(new drataVio.core.actions.Refresh()).Run((b) => {
					Dialog.Show(Models.i18n.Get("addDeviceWithCredentialsDialogTitle"), Models.i18n.Get("addDeviceWithCredentialsDialogText"), Models.i18n.Get("ok"));
					UiController.overlay.HideFullscreen();
				});
			});
		}
	}

	public void OnCloseClicked() {
		// Closing returns to the credentials login screen instead of hiding the overlay.
		UiController.overlay.ShowFullscreen("loginWithCredentials");
	}
}

} // namespace prefabs
