/*
 * Shows the details of a payment offer and follows offer changes while it is enabled. Show hides
 * the popup for an empty offer. Otherwise it fills the title and body from localization keys built
 * from the offer type, adds the local end time and the bonus percentage, and activates itself.
 * Each Payment.Changed re-runs Show with the new offer.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.models;

namespace prefabs {
    public class PaymentPopup : MonoBehaviour {
        public Text title;
        public Text text;
        public Text valid;
        public Text percent;

        
        private Payment.Offer _offer;

        void OnEnable() {
            Payment.Changed += this.OnPaymentChanged;
        }

        void OnDisable() {
            Payment.Changed -= this.OnPaymentChanged;
        }

        public void Show(Payment.Offer offer) {
            // Hiding the popup also triggers OnDisable, which stops it from listening for later
            // offer changes.
            if(offer.IsEmpty()) {
                this.gameObject.SetActive(false);
                return;
            }
            _offer = offer;

            // set data
            this.title.text = Models.i18n.Get("titleTeaser_" + this._offer.type, "percent", this._offer.percent);
            this.text.text = Models.i18n.Get("textTeaser_" + this._offer.type, "percent", this._offer.percent);

            // The "f" format gives a long date with a short time in the current culture, after
            // conversion to local time.
            this.valid.text = Models.i18n.Get("payment.offer.validity", "ends", this._offer.dtEnd.ToLocalTime().ToString("f"));
            // percent is a whole number: 25 becomes 0.25, which P0 prints as 25 percent.
            this.percent.text = Models.i18n.Get("payment.offer.percent", "bonus", (this._offer.percent / 100f).ToString("P0"));

            this.gameObject.SetActive(true);
        }

        private void OnPaymentChanged(object sender, ChangedArgs<Payment> args) {
            this.Show(args.Now.offer);
        }
    }
}
