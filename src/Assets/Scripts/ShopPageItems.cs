/*
 * Two shop pages build one entry per configured catalog item and keep the entries in step with the
 * user. ShopPageItems builds its premium entries on the first user-change event, keyed by item
 * type. After that, each change event rebuilds a PremiumItemModel per item from the new user and
 * pushes its active flag into the matching entry. ShopPageSkins builds its skin entries when
 * UiController raises its initialized event, leaves out the "default" skin, and marks each skin in
 * the user's map as active or bought. SkinItemModel takes its bought and active flags from
 * Models.user when it is built, and SetState changes them afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using drataVio.core;
using drataVio.models;
using drataVio.models.effects;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;

public class ShopPageItems : AShopPage
{
    /// <summary>
    /// Set at the end of Init; OnUserChanged reads it so that the first event builds the entries
    /// before UpdateItems indexes them.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// Keyed by premium item type. UpdateItems looks up every configured type here, so Init must
    /// have added each one first.
    /// </summary>
    private readonly Dictionary<string, ShopItemDefault> _items = new Dictionary<string, ShopItemDefault>();

    private void OnEnable()
    {
        // The page subscribes only while it is enabled, so a disabled page misses changes until it
        // is enabled again.
        ChangeEventSource<User>.Changed += OnUserChanged;
    }

    private void OnDisable()
    {
        ChangeEventSource<User>.Changed -= OnUserChanged;
    }

    public void OnUserChanged(object sender, ChangedArgs<User> args)
    {
        if (!_initialized)
        {
            Init();
        }

        UpdateItems(args.Now);
    }

    public override void Init()
    {
        // Clearing first lets Init run again without duplicate instances, and without
        // Dictionary.Add throwing on a type that is already present.
        ClearItems();
        foreach (var item in Models.con.premiumItems.Values)
        {
            // The initial model is built from Models.user, while later updates use the user
            // carried by the change event.
            var model = new PremiumItemModel(item, Models.user);
            ShopItemDefault instance = itemContainer.AddInstance<ShopItemDefault>(itemPrefab);
            instance.Init(model);
            _items.Add(item.type, instance);
        }

        // Runs once, after the loop, with the full set of entries.
        Utilities.UpdateScrollableWidth(itemContainer, _items);
        _initialized = true;
    }

    private void ClearItems()
    {
        foreach (var item in _items.Values)
        {
            // Unity's Destroy is deferred to the end of the frame; the dictionary is cleared right
            // away so that no later lookup reaches these entries.
            Destroy(item.gameObject);
        }

        _items.Clear();
    }

    public void UpdateItems(User user)
    {
        foreach (var item in Models.con.premiumItems.Values)
        {
            var model = new PremiumItemModel(item, user);
            // The indexer throws KeyNotFoundException for a premium type that was not present when
            // Init ran.
            _items[item.type].UpdateState(model.isActive);
        }
    }
}

//============================================================
public class ShopPageSkins : AShopPage
{
    private bool _initialized;
    private Dictionary<string, ShopItemSkin> _items = new Dictionary<string, ShopItemSkin>();

    private void OnEnable()
    {
        if (!_initialized)
        {
            // Building waits for UiController's initialized event rather than running at enable
            // time.
            UiController.InitializedEvent += () => { Init(); };
        }

        ChangeEventSource<User>.Changed += OnUserChanged;
    }

    private void OnDisable()
    {
        ChangeEventSource<User>.Changed -= OnUserChanged;
    }

    public override void Init()
    {
        ClearItems();
        _items = new Dictionary<string, ShopItemSkin>();
        // Sorted by descending sort value, so skins with sort 3, 1 and 2 are added in the order 3,
        // 2, 1.
        var skinItems = Models.con.skinItems.Values
            .Where(e => e.type != "default")
            .OrderByDescending(e => e.sort);

        foreach (var skinItem in skinItems)
        {
            var model = new SkinItemModel(skinItem);
            ShopItemSkin instance = itemContainer.AddInstance<ShopItemSkin>(itemPrefab);
            instance.Init(model);
            _items.Add(skinItem.type, instance);
        }

        Utilities.UpdateScrollableWidth(itemContainer, _items);
        _initialized = true;
    }

    private void ClearItems()
    {
        foreach (var item in _items.Values)
        {
            Destroy(item.gameObject);
        }

        _items.Clear();
    }

    public void OnUserChanged(object sender, ChangedArgs<User> args)
    {
        // Only skins present in the user's map are updated, true to ACTIVE and false to BOUGHT.
        // Skins missing from the map keep their current state.
        foreach (var skinItem in args.Now.skinItems)
        {
            if (skinItem.Key == "default")
            {
                continue;
            }

            // Every non-default key must have an entry from Init, or the indexer throws.
            _items[skinItem.Key].UpdateState(skinItem.Value ? SkinItemState.ACTIVE : SkinItemState.BOUGHT);
        }
    }
}

/// <summary>
/// Holds a snapshot of one skin's ownership, read from Models.user when the model is built.
/// </summary>
public class SkinItemModel
{
    private readonly Constants.SkinItem _itemData;

    private bool _active;
    private bool _bought;

    public SkinItemModel(Constants.SkinItem conItem)
    {
        _itemData = conItem;
        _bought = Models.user.skinItems.ContainsKey(_itemData.type);
        // A type mapped to false counts as bought but not active. A type absent from the map is
        // neither bought nor active.
        _active = _bought && Models.user.skinItems[_itemData.type];
    }

    public string type => _itemData.type;

    public Sprite image => _itemData.image;

    public string description => Models.i18n.Get("shop_items_skins_description_" + _itemData.type);

    public int price => _itemData.coin;

    public Dictionary<string, double> effects => _itemData.effects;

    public bool bought => _bought;

    public bool active => _active;

    /// <summary>
    /// Active takes precedence, so ACTIVE is returned whatever the bought flag says.
    /// </summary>
    public SkinItemState state
    {
        get
        {
            if (_active)
            {
                return SkinItemState.ACTIVE;
            }

            return _bought ? SkinItemState.BOUGHT : SkinItemState.NOT_BOUGHT;
        }
    }

    /// <summary>
    /// Keeps the rule that active implies bought. Any state other than ACTIVE or BOUGHT clears both
    /// flags.
    /// </summary>
    public void SetState(SkinItemState newState)
    {
        if (newState == SkinItemState.ACTIVE)
        {
            _active = true;
            _bought = true;
        }
        else if (newState == SkinItemState.BOUGHT)
        {
            _active = false;
            _bought = true;
        }
        else
        {
            _active = false;
            _bought = false;
        }
    }
}
