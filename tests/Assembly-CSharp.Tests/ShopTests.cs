using System.Linq;
using drataVio;
using drataVio.core.actions;
using drataVio.models;
using prefabs;
using scene.ui;
using Unibill.Impl;
using UnityEngine;
using Xunit;

namespace Tests
{
    // J41: the shop's pages, coins through Unibill and the payment host's offer, driven as the player drives them, and the
    // rules they rest on. A test that spends coins buys them first (the stand-in's receipt answers give 110) and leaves 50 or more.
    [Collection("game")]
    public class ShopTests : System.IDisposable
    {
        /// <summary>
        /// The receipt holds the purchase JSON as a string inside JSON, hence the double escaping.
        /// </summary>
        private const string GOOGLE_RECEIPT = "{\"json\": \"{\\\"productId\\\": \\\"coins_10\\\"}\", \"signature\": \"c2lnbmF0dXJl\"}";

        private readonly GameFixture _game;

        public ShopTests(GameFixture game)
        {
            _game = game;
        }

        // leaves no dialog, shop or offer popup open
        public void Dispose()
        {
            // The tests share one game, so each leaves nothing open that would catch the next
            // test's calls.
            Dialog.GetInstance().SlideOut();
            UiController.overlay.shop.Hide();
            UiController.overlay.paymentPopup.gameObject.SetActive(false);
        }

        private string Text(string type, string path)
        {
            var prefix = "show: " + path + ": ";
            // Show prints "show: path: value" lines. This returns the value, or null when no line
            // has that path; a trailing CR is trimmed first.
            return _game.Show(type).Split('\n').Select(l => l.TrimEnd('\r')).FirstOrDefault(l => l.StartsWith(prefix))?.Substring(prefix.Length);
        }

        // the store completes a paid purchase (only a test can: the billing stand-in answers unpaid); the offer is refreshed after
        private void Pay(BillingPlatform platform, string receipt)
        {
            var refreshed = 0;
            // Completion runs asynchronously. The payment's Changed event marks the refresh after
            // the pay request.
            void OnRefreshed(object sender, ChangedArgs<Payment> args) => refreshed++;
            Payment.Changed += OnRefreshed;
            refreshed = 0;
            try
            {
                Unibiller.CompletePurchaseForTest(new PurchasableItem("coins_10", "$0.99"), receipt, platform);
                _game.RunUntil(() => refreshed > 0);
            }
            finally
            {
                Payment.Changed -= OnRefreshed;
            }
        }

        [Fact]
        public void ShopSellsCoinsAndItemsTooFewCoinsOpenTheCoinShopAndTheOfferShows()
        {
            // the store's coin packs; a purchase goes to Unibill, which answers unpaid: no coins come
            Unibiller.SetPurchasableItemsForTest(new PurchasableItem("coins_10", "$0.99"));
            _game.Do("call OverlayController.ShowShop shop_coins");
            _game.Do("call ShopPageCoins.Init");
            Assert.Equal("$0.99", Text("ShopPageCoins", "itemContainer/itemPrefab(Clone)/_txtPrice"));
            var coins = Models.user.coin;
            var mark = _game.Mark();
            _game.Do("call ShopItemCoins.OnClick");
            Assert.Contains("purchase of coins_10 not completed", _game.ConsoleSince(mark));
            // An unpaid purchase brings no coins.
            Assert.Equal(coins, Models.user.coin);

            // paid coins buy a duration item, which shows its time left
            Pay(BillingPlatform.GooglePlay, GOOGLE_RECEIPT);
            // The balance after a pay is 110 whatever it was before.
            Assert.Equal(110, Models.user.coin);
            _game.Do("call OverlayController.ShowShop shop_durationItems");
            _game.Do("call ShopItemDuration.OnClick");
            Assert.Equal("Buy this for 50 coins?", Dialog.GetInstance().text.text);
            _game.Do("call Dialog.OnOkClicked");
            // 110 - 50 = 50, the least any test may leave.
            Assert.Equal(50, Models.user.coin);
            // More than 23 h remains right after buying.
            Assert.True(Models.user.durationItems["pvpProtection"] > App.ServerNow.AddHours(23));
            Assert.StartsWith("23h", Text("ShopPageDurationItems", "itemContainer/itemPrefab(Clone)/endDuration"));

            // a premium item costs more than is left: the coin shop opens instead
            _game.Do("call OverlayController.ShowShop shop_items");
            Assert.Equal("Second builder", Text("ShopPageItems", "itemContainer/itemPrefab(Clone)/itemName"));
            const string PRICE = "itemContainer/itemPrefab(Clone)/priceContainer/price";
            Assert.Equal("200", Text("ShopPageItems", PRICE));
            // With that container hidden, the first price found by this path is the next item's,
            // 150.
            Models.user.premiumItems["jobExtra"] = true; // an item owned hides its price with its container
            Object.FindObjectOfType<ShopPageItems>().UpdateItems(Models.user);
            Assert.Equal("150", Text("ShopPageItems", PRICE));
            Models.user.premiumItems.Remove("jobExtra");
            Object.FindObjectOfType<ShopPageItems>().UpdateItems(Models.user);
            mark = _game.Mark();
            _game.Do("call ShopItemDefault.OnClick");
            Assert.Equal("Buy this for 200 coins?", Dialog.GetInstance().text.text);
            // 200 is more than the 50 left, so confirming opens the coin shop and sends no buy.
            _game.Do("call Dialog.OnOkClicked");
            Assert.NotNull(Object.FindObjectOfType<ShopPageCoins>());
            Assert.Null(Object.FindObjectOfType<ShopPageItems>());
            Assert.DoesNotContain("buyPremiumItem", _game.ConsoleSince(mark));
            Assert.False(Models.user.premiumItems.ContainsKey("jobExtra"));

            // the payment host's offer: its button counts down, its popup shows it with the products added
            Assert.StartsWith("23h", Text("PaymentOfferToggler", "offerCountdown"));
            _game.Do("call PaymentOfferToggler.ShowPaymentPopup");
            Assert.Equal("50% more coins!", Text("PaymentPopup", "title"));
            Assert.Matches(@"^50\s?% bonus$", Text("PaymentPopup", "percent")); // as the culture writes a percentage
            _game.Do("call PaymentPopupPage.AddProduct coins_10");
            Assert.Contains(Object.FindObjectsOfType<PaymentProduct>(), p => p.productID == "coins_10" && p.hotView.activeSelf);

            // an offer is fetched again as it ends
            Models.payment.offer.dtEnd = App.ServerNow.AddSeconds(1);
            Models.payment.RegisterTimer();
            _game.RunUntil(() => Models.payment.offer.dtEnd > App.ServerNow.AddHours(23));
            Assert.StartsWith("23h", Text("PaymentOfferToggler", "offerCountdown"));
        }

        [Theory]
        [InlineData(BillingPlatform.GooglePlay, GOOGLE_RECEIPT, "payGooglePayment")]
        [InlineData(BillingPlatform.AppleAppStore, "MIIT0QYJKoZIhvcNAQcCoIIT", "payApplePayment")]
        [InlineData(BillingPlatform.MacAppStore, "MIIT0QYJKoZIhvcNAQcCoIIT", "payApplePayment")]
        [InlineData(BillingPlatform.AmazonAppstore, "{\"userId\": \"amzn1.account.1\", \"receiptId\": \"q1YqVbJSyk\", \"isSandbox\": true}", "payAmazonPayment")]
        public void APaidPurchaseSendsTheStoresReceiptThenRefreshesThePayment(BillingPlatform platform, string receipt, string action)
        {
            var mark = _game.Mark();
            Pay(platform, receipt);
            var console = _game.ConsoleSince(mark);
            Assert.Contains("performing " + action, console);
            // Exactly one pay request per purchase.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(console, "performing pay"));
            Assert.Contains("Unibill: transactions cleared", console); // the server's unibillClearEvent
            Assert.Equal(110, Models.user.coin);
        }

        [Fact]
        public void ADurationItemShowsTheTimeLeftCountingDown()
        {
            _game.Do("call OverlayController.ShowShop shop_durationItems");
            const string path = "itemContainer/itemPrefab(Clone)/endDuration";
            var had = Models.user.durationItems.TryGetValue("pvpProtection", out var end);
            try
            {
                // With 90.5 s the first reading is 01m 30s, and about two seconds later it is 01m
                // 28s, within the 5 s limit.
                Models.user.durationItems["pvpProtection"] = App.ServerNow.AddSeconds(90.5);
                User.MaybeFireChanged(null, Models.user);
                Assert.Equal("01m 30s", Text("ShopPageDurationItems", path));
                _game.RunUntil(() => Text("ShopPageDurationItems", path) == "01m 28s", 5);

                Models.user.durationItems.Remove("pvpProtection");
                User.MaybeFireChanged(null, Models.user);
                Assert.Null(Text("ShopPageDurationItems", path)); // no time left shown for an item not bought
            }
            finally
            {
                // The item is restored only if it was there, so an absent item stays absent.
                if (had)
                {
                    Models.user.durationItems["pvpProtection"] = end;
                }
                User.MaybeFireChanged(null, Models.user);
            }
        }

        [Fact]
        public void ASkinIsBoughtThenActivatedAndAnActiveSkinIsNotSentAgain()
        {
            // Paying first gives 110, enough for the 100-coin skin.
            Pay(BillingPlatform.GooglePlay, GOOGLE_RECEIPT);
            _game.Do("call OverlayController.ShowShop shop_skins");
            var skin = Object.FindObjectOfType<ShopItemSkin>();
            try
            {
                Assert.True(skin.buy.gameObject.activeSelf); // not bought: its price shows
                Assert.Equal("100", skin.buyCaption.text);
                _game.Do("call ShopItemSkin.OnClick");
                Assert.Equal("Buy this skin for 100 coins?", Dialog.GetInstance().text.text);
                _game.Do("call Dialog.OnOkClicked");
                // After buying, the skin has an entry with the value false.
                Assert.False(Models.user.skinItems["desert"]);
                Assert.True(skin.activate.gameObject.activeSelf); // bought: it can be activated
                Assert.False(skin.buy.gameObject.activeSelf);

                _game.Do("call ShopItemSkin.OnClick");
                Assert.Equal("desert", Models.user.currentSkin);
                Assert.True(skin.active.gameObject.activeSelf);
                Assert.False(skin.activate.gameObject.activeSelf);

                var mark = _game.Mark();
                _game.Do("call ShopItemSkin.OnClick");
                // A click on the active skin sends no request.
                Assert.DoesNotContain("performing", _game.ConsoleSince(mark));
            }
            finally
            {
                new ActivateSkinItem("default").Run(); // the other tests' units wear the default skin
                _game.RunUntil(() => Models.user.currentSkin == "default");
                // Buying left 10 coins, and paying again restores the 110 later tests count on.
                Pay(BillingPlatform.GooglePlay, GOOGLE_RECEIPT);
            }
        }
    }
}
