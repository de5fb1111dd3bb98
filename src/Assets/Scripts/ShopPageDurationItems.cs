/*
 * Fills a shop page with one ShopItemDuration per configured duration item and keeps each item's
 * state in step with the user. While the page is enabled it listens to User.Changed. The first
 * change builds the items lazily through Init, and every change, including that first one,
 * recomputes each item's active state from the new user.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using drataVio.core;
using drataVio.models;
using static drataVio.models.Constants;


public class ShopPageDurationItems : AShopPage {

    private bool _initialized;
    private Dictionary<string, ShopItemDuration> _items = new Dictionary<string, ShopItemDuration>();

    void OnEnable() {
         User.Changed += this.OnUserChanged;
    }

    void OnDisable() {
        User.Changed -= this.OnUserChanged;
    }

    public void OnUserChanged(object sender, ChangedArgs<User> args) {
        if (!_initialized) {
            this.Init();
        }
        this.UpdateItems(args.Now);
    }

    public override void Init() {
        // Existing entries are destroyed first, so a rebuild does not duplicate them.
        this.ClearItems();
        foreach (DurationItem dItem in drataVio.models.Models.con.durationItems.Values) {
            var model = new DurationItemModel(dItem, drataVio.models.Models.user);
            var item = this.itemContainer.AddInstance<ShopItemDuration>(this.itemPrefab);
            item.Init(model);
            // _items is keyed by item type, so Add throws if two configured items share a type.
            this._items.Add(dItem.type, item);
        }
        Utilities.UpdateScrollableWidth(this.itemContainer, this._items);
        this._initialized = true;
    }

    private void ClearItems() {
        foreach (ShopItemDuration item in _items.Values) {
            Destroy(item.gameObject);
        }
        this._items.Clear();
    }

    /// <summary>
    /// Each state is derived from a fresh DurationItemModel because the model fixes its active flag
    /// when it is constructed.
    /// </summary>
    public void UpdateItems(User user) {
        foreach (DurationItem dItem in drataVio.models.Models.con.durationItems.Values) {
            DurationItemModel model = new DurationItemModel(dItem, user);
            // The indexer throws if the configuration holds a type that was not present when Init
            // last ran.
            this._items[dItem.type].UpdateState(model.isActive);
        }
    }
}
