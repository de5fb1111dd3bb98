/*
 * Keeps an offer button visible only while the payment model reports an active offer, with a
 * countdown to that offer's end. Start subscribes to Payment.Changed, and each change calls
 * Refresh. Refresh swaps any running timer for a new one-second timer whose ticks rewrite the
 * countdown text.
 */
using drataVio.core;
using UnityEngine;
using UnityEngine.UI;
using scene.audio;
using scene.ui;

/// <summary>
/// Shows the payment offer button with a countdown until the active offer ends.
/// </summary>
public class PaymentOfferToggler : MonoBehaviour {
	public Button offerButton;
	public Text offerCountdown;

	private drataVio.core.TimerController.Timer _timer;

	void Start() {
		drataVio.models.Payment.Changed += this.OnPaymentChanged;
	}

	private void Refresh() {
		this.offerButton.SetActive(drataVio.models.Models.payment.HasActiveOffer());
		if (!drataVio.models.Models.payment.HasActiveOffer())
			return;

		// The old timer is removed before a new one is registered, so repeated payment changes
		// never leave two timers writing the same label.
		if (_timer != null) {
			drataVio.core.TimerController.DeregisterTimer(_timer);
			_timer = null;
		}
		// Fills the label at once from the offer end minus server time; for example, an end 120
		// seconds ahead formats a 120-second span.
		offerCountdown.text = drataVio.core.Utilities.FormatTime(drataVio.models.Models.payment.offer.dtEnd.Subtract(drataVio.App.ServerNow));
		_timer = drataVio.core.TimerController.RegisterTimer(drataVio.models.Models.payment.offer.dtEnd, OnTick, updateInterval: 1);
	}

	private void OnTick(double remaining) {
		offerCountdown.text = drataVio.core.Utilities.FormatTime(remaining);
	}

	private void OnPaymentChanged(object sender, drataVio.models.ChangedArgs<drataVio.models.Payment> e) {
		Refresh();
	}

	public void ShowPaymentPopup() {
		scene.ui.UiController.overlay.paymentPopup.Show(drataVio.models.Models.payment.offer);
	}
}
