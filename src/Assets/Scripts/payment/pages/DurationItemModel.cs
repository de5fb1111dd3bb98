/*
 * Wraps a configured duration item for the shop UI, adding localized texts and whether the given
 * user holds it. The active flag is fixed at construction, so a fresh model is needed after the
 * user changes.
 */
using UnityEngine;
using drataVio.core;
using drataVio.models;
using drataVio.models.types;
using static drataVio.models.Constants;

public class DurationItemModel {

    private readonly DurationItem _itemData;
    private readonly bool _isActive;

    public DurationItemModel(DurationItem conItem, User user) {
        _itemData = conItem;
        // Active means the user's durationItems contains this type as a key.
        if (conItem != null && user.durationItems.ContainsKey(_itemData.type)) {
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
        // For example, type X gives key shop_items_duration_title_X.
        get { return drataVio.models.Models.i18n.Get("shop_items_duration_title_" + _itemData.type); }
    }

    public string description {
        get { return drataVio.models.Models.i18n.Get("shop_items_duration_description_" + _itemData.type); }
    }

    public int price {
        get { return _itemData.coin; }
    }

    public int duration {
        get { return _itemData.duration; }
    }

    public bool isActive {
        get { return _isActive; }
    }

    #endregion
}
