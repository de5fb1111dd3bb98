/*
 * Shows one shared overlay dialog through the static Show, which looks up the instance on
 * UiController.overlay and calls SlideIn to fill the texts and store the two handlers. A click on
 * either button goes through Press, which hands the dialog to that button's handler or slides it
 * out. SlideOut clears both handlers and raises OnSlideOut. ConfirmBuy builds a yes/no purchase
 * question on top of Show.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using scene.audio;
using scene.ui;

/// <summary>
/// The message / confirm dialog of the game scene's overlay (UiController.overlay.dialog).
/// A button with a delegate hands the dialog to it (the delegate slides it out when it is done),
/// a button without one just slides the dialog out.
/// </summary>
public class Dialog : MonoBehaviour {
	
	public delegate void DialogDelegate(Dialog dialog);
	
	/// <summary>
	/// Raised by SlideOut only when the dialog was active, after both handlers have been cleared.
	/// </summary>
	public static event DialogDelegate OnSlideOut;
	
	public Text title;
	public Text text;
	public Button ok;
	public Text okLabel;
	public Button cancel;
	public Text cancelLabel;
	
	/// <summary>
	/// Handlers for the dialog now showing. Every SlideIn replaces them and SlideOut clears them,
	/// so a handler from an earlier dialog cannot run for a later one.
	/// </summary>
	private DialogDelegate _onOk;
	private DialogDelegate _onCancel;
	
	private void Awake() {
		ok.onClick.AddListener(OnOkClicked);
		cancel.onClick.AddListener(OnCancelClicked);
	}
	
	public static Dialog GetInstance() {
		OverlayController overlay = UiController.overlay;
		return overlay != null ? overlay.dialog : null;
	}
	
	/// <summary>
	/// Returns null, and only logs the title and text, when there is no overlay or the overlay has
	/// no dialog, so callers must allow for a null result.
	/// </summary>
	public static Dialog Show(string title, string text, string okText = null, DialogDelegate onOk = null, string cancelText = null, DialogDelegate onCancel = null) {
		Dialog dialog = GetInstance();
		if (dialog == null) {
			Debug.LogWarning("no dialog in scene, dropped: " + title + " - " + text);
			return null;
		}
		
		dialog.SlideIn(title, text, okText, onOk, cancelText, onCancel);
		return dialog;
	}
	
	/// <summary>
	/// The coin check runs when yes is pressed, against Models.user.coin at that moment. For
	/// example, a price of 500 with 300 coins opens the coin shop and the update is not run. "No"
	/// gets a label but no handler, so Press just slides the dialog out.
	/// </summary>
	public static void ConfirmBuy<T>(int coins, AbstractUpdate<T> updateSuccess, string title = null, string text = null) where T : Result {
		Show(
			title ?? Models.i18n.Get("shop.confirm.title"),
			text ?? Models.i18n.Get("shop.item.confirm.text", "price", coins.ToString("N0")),
			Models.i18n.Get("yes"),
			(dialog) => {
				dialog.SlideOut();
				if (Models.user.coin < coins) {
					UiController.overlay.ShowCoinShop();
					return;
				}
				updateSuccess.Run();
			},
			Models.i18n.Get("no")
		);
	}
	
	private void SlideIn(string titleText, string messageText, string okText, DialogDelegate onOk, string cancelText, DialogDelegate onCancel) {
		Sound.WINDOW_OPEN.Play();
		gameObject.SetActive(true);
		// Moves the dialog to the end of its siblings so that Unity UI draws it above them.
		transform.SetAsLastSibling();
		
		_onOk = onOk;
		_onCancel = onCancel;
		
		title.text = titleText;
		text.text = messageText;
		okLabel.text = okText ?? Models.i18n.Get("ok");
		
		// The cancel button appears when either a label or a handler is given. ConfirmBuy passes
		// only the "no" label, which is enough to show it.
		bool hasCancel = cancelText != null || onCancel != null;
		cancel.gameObject.SetActive(hasCancel);
		if (hasCancel) {
			cancelLabel.text = cancelText ?? Models.i18n.Get("cancel");
		}
	}
	
	public void SlideOut() {
		// A second SlideOut on an already hidden dialog returns here, so the close sound and
		// OnSlideOut happen once per opening.
		if (!gameObject.activeSelf) {
			return;
		}
		
		Sound.WINDOW_CLOSE.Play();
		gameObject.SetActive(false);
		_onOk = null;
		_onCancel = null;
		
		if (OnSlideOut != null) {
			OnSlideOut(this);
		}
	}
	
	public void OnOkClicked() {
		Press(_onOk);
	}
	
	public void OnCancelClicked() {
		Press(_onCancel);
	}
	
	private void Press(DialogDelegate handler) {
		Sound.BUTTON.Play();
		if (handler != null) {
			handler(this);
		} else {
			SlideOut();
		}
	}
}
