// Plain stand-in for Unibill (in-app purchases), billing that is not here: only the members the game calls. It initialises with
// no purchases and the billing answers unpaid: initiatePurchase completes nothing. The catalogue is empty unless a test sets it
// (SetPurchasableItemsForTest), and only a test's own call, CompletePurchaseForTest, raises onPurchaseCompleteEvent.
using System;
using System.Collections.Generic;
using System.Linq;
using Unibill.Impl;
using UnityEngine;

namespace Unibill.Impl
{
    public enum BillingPlatform
    {
        GooglePlay,
        AmazonAppstore,
        AppleAppStore,
        MacAppStore,
        // This desktop device, which has no store.
        Desktop
    }
}

// A product of the catalogue.
public class PurchasableItem
{
    public PurchasableItem(string id, string localizedPriceString)
    {
        Id = id;
        this.localizedPriceString = localizedPriceString;
    }

    public string Id { get; }

    public string localizedPriceString { get; }
}

public class PurchaseEvent
{
    public PurchaseEvent(PurchasableItem purchasedItem, string receipt)
    {
        PurchasedItem = purchasedItem;
        Receipt = receipt;
    }

    public PurchasableItem PurchasedItem { get; }

    // The store's receipt, as the store gives it (JSON for Google Play and Amazon).
    public string Receipt { get; }
}

public static class Unibiller
{
    private static PurchasableItem[] _items = new PurchasableItem[0];

    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

    public static BillingPlatform BillingPlatform { get; private set; } = BillingPlatform.Desktop;

    public static PurchasableItem[] AllPurchasableItems
    {
        get { return _items; }
    }

    // Initialises billing: runtimeProducts join the catalogue; there are no purchases to restore.
    public static void Initialise(List<PurchasableItem> runtimeProducts = null)
    {
        if (runtimeProducts != null)
        {
            _items = _items.Concat(runtimeProducts.Where(p => _items.All(i => i.Id != p.Id))).ToArray();
        }
        Debug.Log("Unibill: initialised on " + BillingPlatform + " with " + _items.Length + " products, no purchases");
    }

    // Billing is not here: the purchase is not paid and nothing is completed.
    public static void initiatePurchase(string purchasableId, string developerPayload = "")
    {
        Debug.Log("Unibill: purchase of " + purchasableId + " not completed: no billing on this device (unpaid)");
    }

    public static void clearTransactions()
    {
        Debug.Log("Unibill: transactions cleared");
    }

    // For tests only (nothing in the game calls it): the catalogue the store would give.
    public static void SetPurchasableItemsForTest(params PurchasableItem[] items)
    {
        _items = items ?? new PurchasableItem[0];
    }

    // For tests only (nothing in the game calls it): completes a purchase of the item on that store, with that receipt, as
    // the store would after the player paid: raises onPurchaseCompleteEvent while BillingPlatform reports that store.
    public static void CompletePurchaseForTest(PurchasableItem item, string receipt, BillingPlatform platform)
    {
        var before = BillingPlatform;
        BillingPlatform = platform;
        try
        {
            var handler = onPurchaseCompleteEvent;
            if (handler != null)
            {
                handler(new PurchaseEvent(item, receipt));
            }
        }
        finally
        {
            BillingPlatform = before;
        }
    }
}
