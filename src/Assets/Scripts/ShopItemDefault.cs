/*
 * Displays one premium shop item and starts a confirmed purchase when it is clicked. Init copies
 * the model's icon, texts and price into the UI and applies its active state. OnClick ignores
 * items the user already owns; otherwise it plays a click sound and opens a buy confirmation that
 * carries a BuyPremiumItem action bound to this button.
 */
using drataVio.core;
using UnityEngine;
using UnityEngine.UI;
using drataVio.core.actions;
using drataVio.models;
using static drataVio.models.Constants;
using scene.audio;

public class ShopItemDefault : MonoBehaviour {
    public Image icon;
    public Text itemName;
    public Text description;
    public Text price;
    public GameObject priceContainer;
    public Text txtActive;
    public Button button;

    private PremiumItemModel _item;

    public void Init(PremiumItemModel item) {
        this._item = item;
        this.icon.sprite = item.icon;
        this.itemName.text = item.name;
        this.description.text = item.description;
        this.price.text = item.price.ToString();
        this.UpdateState(item.isActive);
    }

    public void OnClick() {
        // Ownership is read from the live user model rather than from the isActive value cached in
        // _item when the item was built.
        if (Models.user.premiumItems.ContainsKey(this._item.type)) {
            return;
        }
        Sound.BUTTON.Play();
        Dialog.ConfirmBuy<drataVio.core.DefaultResult>(
           this._item.price,
           new BuyPremiumItem(this._item.type).SetButton(this.button),
           Models.i18n.Get("shop.confirm.title"),
           Models.i18n.Get("shop.item.confirm.text", "price", this._item.price.ToString("N0"))
        );
    }

    /// <summary>
    /// The price and the active label are always in opposite states: an active item hides its
    /// price.
    /// </summary>
    public void UpdateState(bool isActive) {
        priceContainer.SetActive(!isActive);
        txtActive.SetActive(isActive);
    }
}
