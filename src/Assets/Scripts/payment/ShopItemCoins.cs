/*
 * Displays one purchasable coin pack and starts its store purchase when clicked. SetData fills the
 * name and the localized price. It also queues a handler on ResourceHolder.LoadResourceEvent that
 * picks a background by item id and a value image keyed by id and the current offer percent. While
 * enabled, each Payment.Changed queues another handler that refreshes only the value image.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.core;
using drataVio.models;
using scene.audio;

namespace prefabs {
    public class ShopItemCoins : MonoBehaviour {
        
        public Text _txtName;
        public Text _txtPrice;
        public Image _bg;
        public Image _imgValue;
        public GameObject loadingIndicator;

        private PurchasableItem _item;

        void OnEnable() {
            Payment.Changed += this.OnPaymentChanged;
        }

        void OnDisable() {
            Payment.Changed -= this.OnPaymentChanged;
        }

        public void SetData(PurchasableItem item) {
            this._item = item;
            // The item id doubles as the localization key for the name.
            this._txtName.text = Models.i18n.Get(this._item.Id);
            this._txtPrice.text = this._item.localizedPriceString;
            scene.ResourceHolder.LoadResourceEvent += delegate (scene.ResourceHolder resources) {
                Sprite paymentCoinsBg, paymentCoinsImage;
                if (resources.paymentBgCoinsNamed.TryGetValue(this._item.Id, out paymentCoinsBg)) {
                    this._bg.sprite = paymentCoinsBg;
                }
                // For example, id X with an offer percent of 20 looks up "X-20"; with no match the
                // current sprite stays.
                if (resources.paymentCoinsNamed.TryGetValue(string.Format("{0}-{1}", this._item.Id, Models.payment.offer.percent), out paymentCoinsImage)) {
                    this._imgValue.sprite = paymentCoinsImage;
                }
            };
        }

        public void OnClick() {
            Sound.BUTTON.Play();
            Unibiller.initiatePurchase(this._item.Id, string.Empty);
        }

        private void OnPaymentChanged(object sender, ChangedArgs<Payment> args) {
            this.RefreshPriceImage();
        }

        private void RefreshPriceImage() {
            // Does nothing until SetData has stored an item.
            if (this._item == null)
                return;
            scene.ResourceHolder.LoadResourceEvent += delegate (scene.ResourceHolder resources) {
                Sprite paymentCoinsImage;
                if (resources.paymentCoinsNamed.TryGetValue(string.Format("{0}-{1}", this._item.Id, Models.payment.offer.percent), out paymentCoinsImage)) {
                    this._imgValue.sprite = paymentCoinsImage;
                }
            };
        }
    }
}
