/*
 * Displays one time-limited shop item and, while the user holds it, a live countdown to its
 * expiry. Init fills the icon, texts, price and formatted duration, then calls UpdateState.
 * UpdateState looks up this item's end time in the user's duration items and, if one is found,
 * registers a one-second timer that rewrites the countdown. Unlike the premium item, a click
 * always opens the buy confirmation, even when the item is already held.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using drataVio;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using static drataVio.models.Constants;
using scene.audio;

public class ShopItemDuration : MonoBehaviour {
    public Image icon;
    public Text endDuration;
    public Text itemName;
    public Text description;
    public Text duration;
    public Text price;
    public GameObject priceContainer;
    public Button button;

    private DurationItemModel _item;
    private TimerController.Timer _timer;

    public void Init(DurationItemModel item) {
        this._item = item;
        this.icon.sprite = item.icon;
        this.itemName.text = item.name;
        this.description.text = item.description;
        this.price.text = item.price.ToString();
        this.duration.text = Utilities.FormatTime(item.duration);
        this.UpdateState(item.isActive);
    }

    public void OnClick() {
        Sound.BUTTON.Play();
        Dialog.ConfirmBuy<drataVio.core.DefaultResult>(
           this._item.price,
           new BuyDurationItem(this._item.type).SetButton(this.button),
           Models.i18n.Get("shop.confirm.title"),
           Models.i18n.Get("shop.item.confirm.text", "price", this._item.price.ToString("N0"))
        );
    }

    public void UpdateState(bool isActive) {
        // Any previous timer is removed first, so repeated updates never leave two timers writing
        // endDuration.
        if (this._timer != null) {
            TimerController.DeregisterTimer(this._timer);
            this._timer = null;
        }
        // The countdown is hidden by default and is shown again only when the user has an end time
        // for this item type.
        this.endDuration.gameObject.SetActive(false);
        DateTime end;
        if (Models.user.durationItems.TryGetValue(this._item.type, out end)) {
            // For example, an end time 90 seconds after server now shows a formatted 90-second
            // span until the first tick replaces it.
            this.endDuration.text = Utilities.FormatTime(end.Subtract(App.ServerNow));
            this.endDuration.gameObject.SetActive(true);
            this._timer = TimerController.RegisterTimer(end, OnSecondTick, updateInterval: 1);
        }
    }

    private void OnSecondTick(double remaining) {
        this.endDuration.text = Utilities.FormatTime(remaining);
    }
}
