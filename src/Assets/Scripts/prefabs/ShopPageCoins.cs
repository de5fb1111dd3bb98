/*
 * Builds the coin shop page with one ShopItemCoins per store purchasable item. Until the page is
 * built, each enable subscribes a handler to UiController.InitializedEvent that runs Init. Init
 * destroys every existing child of the container before adding new items.
 */
using System.Collections.Generic;
using System.Linq;
using drataVio.core;
using UnityEngine;

namespace prefabs {
    public class ShopPageCoins : AShopPage {
        private bool _initialized;

        void OnEnable() {
            if (this._initialized)
                return;
            scene.ui.UiController.InitializedEvent += delegate () {
                this.Init();
            };
        }

        public override void Init() {
            this.Clear();
            foreach (PurchasableItem item in Unibiller.AllPurchasableItems) {
                ShopItemCoins itemScript = this.itemContainer.AddInstance<ShopItemCoins>(itemPrefab);
                itemScript.SetData(item);
            }
            this._initialized = true;
        }

        void Clear() {
            // The children are copied into a list first, so the loop does not walk the hierarchy
            // while destroying it.
            List<GameObject> children = this.itemContainer.gameObject.Children().ToList();
            foreach (GameObject child in children) {
                Destroy(child);
            }
        }
    }
}
