/*
 * Tests of outposts, transports and ware sales, run through the shared GameFixture. Some tests
 * start a transport from the map, finish it and unload it, or sell wares. Others replace the map,
 * town or all model with a ModelsEvent through Push and then check what the outpost sections show.
 * Each test that replaces a model saves it first and fires the saved model again in finally, then
 * closes windows with Close, so the next test in the collection starts from the same state.
 * Active<T>, imported statically from GameFixture, fetches the UI section each assertion reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using drataVio;
using drataVio.core.actions;
using drataVio.core.serverEvent;
using drataVio.models;
using drataVio.models.types;
using Newtonsoft.Json;
using prefabs;
using scene;
using scene.ui;
using UnityEngine;
using Xunit;
using static Tests.GameFixture;
using Object = UnityEngine.Object;

namespace Tests
{
    // J23 and J24: outposts, their transports and the sale of trade wares, against the server stand-in's data: the
    // cigarette outpost (3) loads 40 cigarettes from its warehouse (every test leaves it so), the arms outpost (7) is
    // on its way, outpost 12 waits to be taken and outpost 18 lies beyond the liberated regions.
    [Collection("game")]
    public class OutpostTests
    {
        /// <summary>
        /// The fixture shared by the "game" collection.
        /// </summary>
        private readonly GameFixture _game;

        public OutpostTests(GameFixture game)
        {
            _game = game;
        }

        // A model pushed with version 0 stands until the next answer brings the server's: the start's last answer must be in.
        private void Push(ModelsEvent models)
        {
            // ConsoleSince(0) reads the whole console, so once the request has appeared, this wait
            // is satisfied for every later push as well.
            _game.RunUntil(() => _game.ConsoleSince(0).Contains("performing setDevicePush"));
            models.Fire();
        }

        // The town as the server would push it, holding these wares.
        private static Town TownWith(Ware wares)
        {
            // A JSON round trip gives a separate copy of the current town, so setting its version
            // and wares leaves Models.town untouched until the push.
            var town = JsonConvert.DeserializeObject<Town>(JsonConvert.SerializeObject(Models.town));
            town.version = 0;
            town.wares = wares;
            return town;
        }

        private static void Close()
        {
            Window.Hide(false);
            GameController.instance.ShowTown(false);
        }

        [Fact]
        public void TransportStartsFromTheMapArrivesAndUnloadsIntoTheTown()
        {
            // Losses reported during the transport are collected as text so that their order and
            // amounts can be compared at once.
            var lost = new List<string>();
            TransportRazziaEvent.OnTransportRazziaEventDelegate razzia = e => lost.Add("razzia " + e.wareType + " " + e.amount);
            TransportPatrolEvent.OnTransportPatrolEventDelegate patrol = e => lost.Add("patrol " + e.wareType + " " + e.amount);
            // The handlers are static subscriptions and are removed in finally, so they cannot
            // fire during later tests.
            TransportRazziaEvent.On += razzia;
            TransportPatrolEvent.On += patrol;
            try
            {
                _game.Do("call GameController.ShowMap");
                // Touching Region2 on the map opens the cigarette outpost page.
                _game.Do("touch Map/Regions/Region2/Region");
                Assert.Equal("cig", Active<OutpostPage>().type);
                var transport = Active<OutpostSectionTransport>();
                Assert.Equal("Start transport", transport.buttonCaption.text);

                _game.Do("call OutpostSectionTransport.OnButtonClick");
                // Starting completes after a round trip; the message then names the 40 cigarettes
                // loaded.
                _game.RunUntil(() => Models.map.transports["cig"].IsActive());
                Assert.Contains("40", transport.transportMessage.text);
                // Running 1.5 seconds gives the map time to show the transport icon and the path
                // of outpost 3.
                _game.Run(1.5);
                Assert.True(PlayerLoop.FindByPath("Map/TransportIcons/cig").activeSelf);
                Assert.True(PlayerLoop.FindByPath("Map/TransportPathDisplays/3").activeSelf);

                // A second click on an active transport offers to complete it for coins, and OK
                // accepts.
                _game.Do("call OutpostSectionTransport.OnButtonClick");
                Assert.Equal("Buy this for 12 coins?", Dialog.GetInstance().text.text);
                _game.Do("call Dialog.OnOkClicked");
                _game.RunUntil(() => Models.map.transports["cig"].IsUnloading());
                // A raid takes 3 and a patrol takes 2, in that order; the 35 cigarettes the town
                // holds after unloading are 40 − 3 − 2.
                Assert.Equal(new[] { "razzia cig 3", "patrol cig 2" }, lost);
                Assert.Equal("Unload", transport.buttonCaption.text);

                _game.Do("call OutpostSectionTransport.OnButtonClick");
                // Unloading returns the transport to loading, and the sell section appears for the
                // unloaded wares.
                _game.RunUntil(() => Models.map.transports["cig"].IsLoading());
                Assert.Equal(35, Models.town.wares.cig);
                Assert.NotNull(Active<OutpostSectionSell>());

                _game.Do("call OutpostPage.Refresh list");
                // The list loads asynchronously; the hidden loading hint marks its end.
                _game.RunUntil(() => !Active<OutpostSectionList>().loadingHint.activeSelf);
                var rows = Active<OutpostSectionList>().GetComponentsInChildren<TransportEntry>();
                Assert.Equal(5, rows.Length);
                // The third of the five rows is the raid loss, shown as -3.
                Assert.Equal(new[] { "Lost in a raid", "-3" }, new[] { rows[2].resultText.text, rows[2].amount.text });
            }
            finally
            {
                TransportRazziaEvent.On -= razzia;
                TransportPatrolEvent.On -= patrol;
                Close();
            }
        }

        [Fact]
        public void SellingFromTheResourceBarTurnsTheWaresIntoMoney()
        {
            // The unload action runs directly, without the UI, and the wait ends once the town
            // holds the 35 cigarettes.
            new UnloadTransport("cig").Run();
            _game.RunUntil(() => Models.town.wares.cig == 35);
            try
            {
                _game.Do("call ResourceBar.OnWareClicked cig");
                var sell = Active<OutpostSectionSell>();
                Assert.Equal("35", sell.stored.text);
                // The total is the stored amount times the current price, rounded; 158 matches 35
                // × 4.51 = 157.85.
                Assert.Equal("158", sell.total.text);

                _game.Do("call OutpostSectionSell.OnSellButtonClick");
                // Selling empties the town's cigarettes and adds the total to its money.
                _game.RunUntil(() => Models.town.wares.cig == 0);
                Assert.Equal(1658, Models.town.wares.money);
                Assert.Equal("0", Active<ResourceBar>().cig.text);
                Assert.NotNull(Active<OutpostSectionTransport>()); // the warehouse holds the next load
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void WareLossesShowOnTheirOwnMarkers()
        {
            var saved = Models.town;
            try
            {
                // Ware's arguments here are money, arms, car, cig and tech; arms drops from 37 to
                // 20 and cars from 50 to 30.
                Push(new ModelsEvent { town = TownWith(new Ware(saved.wares.money, 37, 50, saved.wares.cig, saved.wares.tech)) });
                Push(new ModelsEvent { town = TownWith(new Ware(saved.wares.money, 20, 30, saved.wares.cig, saved.wares.tech)) });
                var bar = Active<ResourceBar>();
                // Each loss shows on its own flyer: 37 − 20 = 17 and 50 − 30 = 20.
                Assert.Equal(new[] { "-17", "-20" }, new[] { bar.armsFlyer.flyerText.text, bar.carFlyer.flyerText.text });
            }
            finally
            {
                // Restoring fires the saved town directly; the wait in Push was already met.
                new ModelsEvent { town = saved }.Fire();
            }
        }

        [Fact]
        public void HintOffersAnOutpostOnlyOnceItsRegionIsLiberated()
        {
            try
            {
                _game.Do("call OverlayController.ShowBuild build_strategic");
                // Single requires exactly one build item named "car".
                Object.FindObjectsOfType<BuildItem>().Single(item => item.name == "car").OnLockPaneClick(); // its outpost is not taken
                // A short run lets the hint section appear.
                _game.Run(0.2);
                var hint = Active<OutpostSectionHint>();
                Assert.Equal("You can take over an outpost now.", hint.hintText.text);
                Assert.True(hint.btnStart.interactable);

                _game.Do("call OutpostSectionHint.OnStartButtonClick");
                // Taking the outpost completes after a round trip, when a car transport enters the
                // map model.
                _game.RunUntil(() => Models.map.transports.ContainsKey("car"));
                Assert.Equal(12, Models.map.transports["car"].outpostID);
                Assert.Equal("Car workshop", Active<OutpostSectionBuildings>().production.titleText.text);

                _game.Do("call HeadUpDisplayController.ShowBuildingMenu tech");
                _game.Do("call BuildingMenu.OnUpgradeClicked");
                // The tech building's unlock hint comes from the upgrade page; its outpost lies
                // beyond the liberated regions, so the start button stays disabled.
                _game.Do("call BuildingUpgradePage.OnUnlockHintClick");
                hint = Active<OutpostSectionHint>();
                Assert.Equal("Liberate more regions to get an outpost (<color=#01ADEF>border</color>).", hint.hintText.text);
                Assert.False(hint.btnStart.interactable);
            }
            finally
            {
                // The build overlay is hidden before Close, so no overlay outlives the test.
                UiController.overlay.build.Hide();
                Close();
            }
        }

        [Fact]
        public void NoOutpostIsOfferedOnceAllAreTaken()
        {
            var saved = Models.map;
            var wares = new[] { "cig", "arms", "car", "tech" };
            // Sorting gives a fixed assignment; at least four outpost ids are needed, or ids[i]
            // throws.
            var ids = Models.con.outposts.Keys.OrderBy(id => id).ToArray();
            var map = new Map { version = 0, sectors = saved.sectors, activeBattles = saved.activeBattles,
                transports = Enumerable.Range(0, 4).ToDictionary(i => wares[i], i => new Map.Transport { outpostID = ids[i], wareType = wares[i], status = "loading" }) };
            try
            {
                Push(new ModelsEvent { map = map });
                // With these four wares assigned, the map reports no unassigned outpost.
                Assert.False(Models.map.hasUnassignedOutpost);
            }
            finally
            {
                new ModelsEvent { map = saved }.Fire();
            }
        }

        // what the transport section shows of the cigarette transport in each status (the map as the server would push it)
        [Theory]
        [InlineData("loading", null, 0, "Loading <color=#01ADEF>40</color> cigarettes", "Takes 01h 00m", "Start transport")]
        [InlineData("active", 2950, 40, "<color=#01ADEF>40</color> cigarettes on the way", "Arrives in", "Complete for 10 coins")]
        [InlineData("unloading", 0, 35, "<color=#01ADEF>35</color> cigarettes arrived", "35 cigarettes", "Unload")]
        [InlineData("return", 2950, 0, "The transport is coming back.", "Arrives in", "Complete for 10 coins")]
        public void TransportSectionShowsEachStatus(string status, int? remaining, int amount, string message, string progress, string caption)
        {
            var saved = Models.map;
            var now = App.ServerNow;
            // The transports dictionary is copied so that replacing the cigarette entry leaves the
            // saved map intact.
            var map = new Map { version = 0, sectors = saved.sectors, activeBattles = saved.activeBattles, transports = new Dictionary<string, Map.Transport>(saved.transports) };
            map.transports["cig"] = new Map.Transport { outpostID = 3, wareType = "cig", status = status, amount = amount,
                dtStart = remaining == null ? (DateTime?)null : now.AddSeconds(remaining.Value - 3600),
                dtEnd = remaining == null ? (DateTime?)null : now.AddSeconds(remaining.Value) };
            try
            {
                Push(new ModelsEvent { map = map });
                _game.Do("call ResourceBar.OnWareClicked cig");
                _game.Do("call OutpostPage.Refresh transport");
                var transport = Active<OutpostSectionTransport>();
                // StartsWith is used because the texts continue past the checked part, such as the
                // remaining time after "Arrives in".
                Assert.StartsWith(message, transport.transportMessage.text);
                Assert.StartsWith(progress, transport.progressText.text);
                Assert.Equal(caption, transport.buttonCaption.text);
                // The button is usable in all four statuses.
                Assert.True(transport.button.interactable);
            }
            finally
            {
                new ModelsEvent { map = saved }.Fire();
                Close();
            }
        }

        // the sale of a ware at its price against the average, a store with nothing to sell, and a full money store
        [Theory]
        [InlineData("cig", 35, 4.51, 1500, 0.1, "158", null)]
        [InlineData("arms", 35, 11.25, 1500, -0.1, "394", null)]
        [InlineData("cig", 12, 4.1, 1500, 0, "49", null)]
        [InlineData("arms", 0, 11.25, 1500, -0.1, "0", null)]
        [InlineData("cig", 35, 4.51, 5000, 0.1, "158", "Your Money storage is full.")]
        public void SellSectionShowsAmountPriceAndTotal(string ware, int amount, double price, int money, double ratio, string total, string refusal)
        {
            var savedAll = Models.all;
            var savedTown = Models.town;
            // A copy of the trade prices with only the tested ware's price replaced, pushed with
            // version 0.
            var all = new All { version = 0, nextGroupWar = savedAll.nextGroupWar, tradePrices = new Dictionary<string, double>(savedAll.tradePrices) { [ware] = price } };
            // The town holds the tested amount of that ware alone, with the given money.
            var town = TownWith(new Ware(money, ware == "arms" ? amount : 0, 0, ware == "cig" ? amount : 0, 0));
            town.maxWares = new Ware(5000, 200, 200, 200, 200); // the starting storage, whatever other tests built
            try
            {
                Push(new ModelsEvent { all = all, town = town });
                _game.Do("call ResourceBar.OnWareClicked " + ware);
                var sell = Active<OutpostSectionSell>();
                Assert.Equal(amount.ToString(), sell.stored.text);
                Assert.Equal(price.ToString("N2"), sell.price.text);
                // The ratio is shown only when it is non-zero, as a percentage with a plus sign
                // when positive.
                Assert.Equal(ratio != 0, sell.ratio.gameObject.activeSelf);
                if (ratio != 0)
                {
                    Assert.Equal((ratio > 0 ? "+" : "") + ratio.ToString("P2"), sell.ratio.text);
                }
                Assert.Equal(total, sell.total.text);
                // Selling is possible only with something stored.
                Assert.Equal(amount > 0, sell.btnSell.interactable);

                if (refusal != null)
                {
                    var mark = _game.Mark();
                    _game.Do("call OutpostSectionSell.OnSellButtonClick");
                    Assert.Equal(refusal, Dialog.GetInstance().text.text);
                    // The refusal happens before any request: nothing about sellTradeWare reaches
                    // the console after the mark.
                    Assert.DoesNotContain("sellTradeWare", _game.ConsoleSince(mark));
                    // Dismisses the refusal dialog so it does not stay over the next test.
                    Dialog.GetInstance().SlideOut();
                }
            }
            finally
            {
                // Both models are restored in one event before the windows close.
                new ModelsEvent { all = savedAll, town = savedTown }.Fire();
                Close();
            }
        }
    }
}
