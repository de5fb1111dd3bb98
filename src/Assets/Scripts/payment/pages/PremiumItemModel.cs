/*
 * Wraps a configured premium item for the shop UI, adding localized texts and whether the given
 * user owns it. The active flag is fixed when the model is constructed.
 */
using UnityEngine;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.types;
using static drataVio.models.Constants;

public class PremiumItemModel {

    private readonly PremiumItem _itemData;
    private readonly bool _isActive;

    public PremiumItemModel(PremiumItem conItem, User user) {
        _itemData = conItem;
        // Active means the user's premiumItems contains this type as a key.
        if (conItem != null && user.premiumItems.ContainsKey(_itemData.type)) {
            _isActive = true;
        }
    }

    #region getter

    public string type {
        get { return _itemData.type; }
    }

    public Sprite icon {
        get { return _itemData.icon; }
    }

    public string name {
        // For example, type X gives key shop_items_premium_title_X.
        get { return drataVio.models.Models.i18n.Get("shop_items_premium_title_" + _itemData.type); }
    }

    public string description {
        get { return drataVio.models.Models.i18n.Get("shop_items_premium_description_" + _itemData.type); }
    }

    public int price {
        get { return _itemData.coin; }
    }

    public bool isActive {
        get { return _isActive; }
    }

    #endregion
}
