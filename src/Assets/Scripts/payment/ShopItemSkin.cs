/*
 * Displays one skin in the shop with its stat bonuses and a buy, activate or active state. Init
 * stores the model, shows its image, renders three effect values and applies the state. OnClick
 * ignores the active skin, activates a bought one directly and asks for purchase confirmation
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using static drataVio.models.Constants;
using scene.audio;

public class ShopItemSkin : MonoBehaviour {
    public Image image;
    public RectTransform activate;
    public RectTransform active;
    public RectTransform buy;
    public Text buyCaption;
    public Image powerImage;
    public Image healthImage;
    public Image medEvacImage;
    public Text powerValue;
    public Text healthValue;
    public Text medEvacValue;
    public Material greyscaler;
    public Button button;

    private SkinItemModel _item;
    private static readonly Color _active = new Color(235f, 235f, 235f, 255f);
    private static readonly Color _inactive = new Color32(157, 157, 157, 255);

    public void Init(SkinItemModel item) {
        this._item = item;
        this.image.sprite = item.image;
        this.PrepareEffects(item.effects);
        this.UpdateState(item.state);
    }

    /// <summary>
    /// A missing key leaves value at 0, because TryGetValue writes the default to the out
    /// parameter, so that effect is greyed and shows "--".
    /// </summary>
    public void PrepareEffects(System.Collections.Generic.Dictionary<string, double> effects) {
        // Power
        double value;
        effects.TryGetValue("power.all", out value);
        this.powerImage.material = value > 0 ? null : this.greyscaler;
        // Effects are whole percentages: 15 becomes 0.15, which prints as +15 percent.
        this.powerValue.text = value > 0 ? "+" + (value * 0.01).ToString("P0") : "--";
        this.powerValue.color = value > 0 ? _active : _inactive;

        // Health
        effects.TryGetValue("health.all", out value);
        this.healthImage.material = value > 0 ? null : this.greyscaler;
        this.healthValue.text = value > 0 ? "+" + (value * 0.01).ToString("P0") : "--";
        this.healthValue.color = value > 0 ? _active : _inactive;

        // MedEvac
        effects.TryGetValue("medEvac", out value);
        this.medEvacImage.material = value > 0 ? null : this.greyscaler;
        this.medEvacValue.text = value > 0 ? "+" + (value * 0.01).ToString("P0") : "--";
        this.medEvacValue.color = value > 0 ? _active : _inactive;
    }

    public void UpdateState(SkinItemState newState) {
        // For each of ACTIVE, BOUGHT and NOT_BOUGHT, exactly one of the three panels is visible.
        this.active.gameObject.SetActive(newState == SkinItemState.ACTIVE);
        this.activate.gameObject.SetActive(newState == SkinItemState.BOUGHT);
        this.buy.gameObject.SetActive(newState == SkinItemState.NOT_BOUGHT);
        this.buyCaption.text = this._item.price.ToString("N0");
        // The new state is written back into the model so that later clicks read it.
        this._item.SetState(newState);
    }

    public void OnClick() {
        if (this._item.active) {
            return;
        }
        Sound.BUTTON.Play();
        if (this._item.bought) {
            // A skin already bought is activated at once, with no confirmation or price.
            new ActivateSkinItem(this._item.type).Run();
        } else {
            Dialog.ConfirmBuy<drataVio.core.DefaultResult>(
               this._item.price,
               new BuySkinItem(this._item.type).SetButton(this.button),
               Models.i18n.Get("shop.confirm.title"),
               Models.i18n.Get("shop.skin.confirm.text", "price", this._item.price.ToString("N0"))
            );
        }
    }
}
