/*
 * Drives the town through touches and UI calls: upgrades paid with money or coins, the job list,
 * collecting wares, and decorations. It then checks the rules underneath: BuyAndStart's coin
 * prices, Town.GetJobCoins, when the camera reports ready, and how UpgradeResource formats
 * amounts. OpenUpgradePage, InTown and ConfirmDialog wrap the steps that reach an upgrade page, a
 * town object and a confirmation. Tests that overwrite model values save them first and restore
 * them in finally, because the game is shared across the "game" collection.
 */
using System.Collections.Generic;
using System.Linq;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.types;
using drataVio.town;
using prefabs;
using scene;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // J9, J10, J11, J16: the town's buildings, job queue, production and decorations, against the stand-in's town
    // (stubs/server/data: a running upgrade of the safe, a full tattoo parlor, two decorations).
    [Collection("game")]
    public class TownTests
    {
        private readonly GameFixture _game;

        public TownTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Touches the building, then waits until the building menu is active and titled with this
        /// building's name. Waiting on the title prevents clicking Upgrade on a menu still showing
        /// another building. Returns the upgrade page the click opens.
        /// </summary>
        private BuildingUpgradePage OpenUpgradePage(string type)
        {
            var menu = UiController.headUpDisplay.buildingMenu;
            _game.Do("touch Town/Buildings/" + type);
            _game.RunUntil(() => menu.gameObject.activeSelf && menu.title.text == Models.town.buildings[type].GetName());
            _game.Do("call BuildingMenu.OnUpgradeClicked");
            return Object.FindObjectOfType<BuildingUpgradePage>();
        }

        /// <summary>
        /// Paths are relative to the town's root; Transform.Find returns null when nothing matches.
        /// </summary>
        private static Transform InTown(string path)
        {
            return GameController.instance.town.transform.Find(path);
        }

        /// <summary>
        /// Fails unless a dialog is open. The text is read before OK is clicked and returned, so
        /// the caller can check what was asked.
        /// </summary>
        private string ConfirmDialog()
        {
            var dialog = Dialog.GetInstance();
            Assert.True(dialog.gameObject.activeSelf);
            var text = dialog.text.text;
            _game.Do("call Dialog.OnOkClicked");
            return text;
        }

        [Fact]
        public void UpgradesStartWithMoneyOrCoinsAndFinishWithCoins()
        {
            // the safe's running upgrade, finished for coins
            var page = OpenUpgradePage("moneyDepot");
            // Job 1 is the safe's running upgrade. Its completion price sets both the button label
            // and the dialog text.
            var coins = Models.town.next[1].GetCompletionCoins();
            Assert.Equal("Complete for " + coins + " coins", page.btnUpgrade.label.text);
            _game.Do("call BuildingUpgradePage.OnUpgradeButtonClick");
            Assert.Equal("Buy this for " + coins + " coins?", ConfirmDialog());
            // Completion is confirmed once job 1 has left the queue, and the safe's level then
            // reads 2.
            _game.RunUntil(() => !Models.town.next.ContainsKey(1));
            Assert.Equal(2, Models.town.buildings["moneyDepot"].level);

            // enough money and no job running: the headquarters' upgrade starts for money
            page = OpenUpgradePage("main");
            Assert.Equal("Headquarters", page.GetTitle());
            Assert.Equal("500", page.money.amount.text);
            Assert.Equal("01m 00s", page.time.amount.text);
            Assert.Equal("Upgrade", page.btnUpgrade.label.text);
            _game.Do("call BuildingUpgradePage.OnUpgradeButtonClick");
            // GetNext is set once the server has accepted the headquarters' upgrade; the town then
            // shows the upgrading icon.
            _game.RunUntil(() => Models.town.buildings["main"].GetNext() != null);
            Assert.True(InTown("Buildings/main/UpgradingIcon").gameObject.activeSelf);
            // Closes the upgrade page before the build overlay opens.
            Window.Hide();

            // a second job costs the job coins: the barracks start from the build overlay after a confirmation
            _game.Do("call OverlayController.ShowBuild build_strategic");
            var barracks = Object.FindObjectsOfType<BuildItem>().Single(i => i.name == "barracks");
            // With the headquarters' job running, the barracks' job is a second building job and
            // costs the 10 job coins.
            Assert.Equal("Upgrade now for 10 coins", barracks.btnUpgrade.label.text);
            barracks.OnUpgradeButtonClick();
            Assert.Equal("Buy this for 10 coins?", ConfirmDialog());
            _game.RunUntil(() => Models.town.buildings["barracks"].GetNext() != null);
            // Once started, the same button offers to finish the barracks' job for 1 coin.
            Assert.Equal("Complete for 1 coins", barracks.btnUpgrade.label.text);
            UiController.overlay.build.Hide();
        }

        [Fact]
        public void JobListFinishesAJob()
        {
            new UpgradeBuilding("energy").Run();
            _game.RunUntil(() => Models.town.buildings["energy"].GetNext() != null);
            _game.Do("call ContentController.ShowWindow nextList");
            // The toggler's count and the number of list items must both match the queue size.
            Assert.Equal(Models.town.next.Count.ToString(), Object.FindObjectOfType<NextlistToggler>()._nextItemCount.text);
            var items = Object.FindObjectsOfType<NextListItem>();
            Assert.Equal(Models.town.next.Count, items.Length);
            var energy = items.Single(i => i._textType.text == "Power plant");
            Assert.Equal("Level 2", energy._textValue.text);

            // Job 4 is the power plant's upgrade; finishing it removes the job, raises the level
            // to 2 and updates the list and its count.
            energy.Complete();
            _game.RunUntil(() => !Models.town.next.ContainsKey(4));
            Assert.Equal(2, Models.town.buildings["energy"].level);
            Assert.DoesNotContain(Object.FindObjectsOfType<NextListItem>(), i => i._textType.text == "Power plant");
            Assert.Equal(Models.town.next.Count.ToString(), Object.FindObjectOfType<NextlistToggler>()._nextItemCount.text);
            Window.Hide();
        }

        [Fact]
        public void TappingAFullBuildingCollectsItsWares()
        {
            var icon = InTown("Buildings/tattoo/WaresIcon").GetComponent<WaresIcon>();
            Assert.True(icon.gameObject.activeSelf);
            // The wares gauge turns from 0 to -180 degrees as the building fills, so -180 means
            // the tattoo parlor is full.
            Assert.True(icon.gauge.localRotation == Quaternion.Euler(0, 0, -180)); // a full gauge has turned half a circle
            var money = Models.town.wares.money;

            _game.Do("touch Town/Buildings/tattoo");
            // Collecting empties the building's wares and hides its icon. The money gained appears
            // in the transfer animation, shortened by ShortNum(true).
            _game.RunUntil(() => Models.wares.buildings["tattoo"].wares == 0);
            Assert.False(icon.gameObject.activeSelf);
            // The search includes inactive children, since the animation may have finished and
            // been hidden by now.
            var ani = UiController.headUpDisplay.GetComponentInChildren<TransferWaresAni>(true); // its flight is over in a few frames
            Assert.Equal((Models.town.wares.money - money).ShortNum(true), ani.amount.text);
            Assert.True(Models.user.tutorialSteps["transferWares"]);
        }

        [Fact]
        public void DecorationIsBoughtShownAndHidden()
        {
            _game.Do("call OverlayController.ShowBuild build_decoration");
            var statue = Object.FindObjectsOfType<DecorationItem>().Single(i => i.titleText.text == "Statue");
            Assert.Equal("Buy for 50 coins", statue.btnUpgrade.label.text);
            statue.OnUpgradeButtonClick();
            Assert.Equal("Buy this for 50 coins?", ConfirmDialog());
            // A bought decoration enters the inventory under its ID 2 with false, meaning it is
            // not shown, and its button then offers Show.
            _game.RunUntil(() => Models.user.townDecorationInventory.ContainsKey(2));
            Assert.Equal("Show", statue.btnActivateText.text);

            var inTown = InTown("Decorations/2").gameObject;
            statue.OnActivateButtonClick();
            // Each activation click toggles the inventory flag. The decoration's object in town
            // follows the flag, and the button text switches between Show and Hide.
            _game.RunUntil(() => Models.user.townDecorationInventory[2]);
            Assert.True(inTown.activeSelf);
            Assert.Equal("Hide", statue.btnActivateText.text);
            statue.OnActivateButtonClick();
            _game.RunUntil(() => !Models.user.townDecorationInventory[2]);
            Assert.False(inTown.activeSelf);
            UiController.overlay.build.Hide();
        }

        // The rules, on the stand-in's town: 100 money an hour at full energy, arms at 12.5.
        [Fact]
        public void BuyAndStartPricesTheMissingPartAtFiveMinutesACoin()
        {
            // Time costs one coin per started 300 seconds: 0 seconds is free, 300 seconds is 1
            // coin and 301 seconds rounds up to 2.
            Assert.Equal(0, BuyAndStart.GetCoinsForTime(0));
            Assert.Equal(1, BuyAndStart.GetCoinsForTime(300));
            Assert.Equal(2, BuyAndStart.GetCoinsForTime(301));
            Assert.Equal(100, BuyAndStart.GetMoneyPerHour());

            var wares = Models.town.wares;
            var armsPrice = Models.all.tradePrices["arms"];
            try
            {
                Models.town.wares = new Ware(1000, 0, 0, 0, 0);
                Models.all.tradePrices["arms"] = 12.5;
                // With 1000 money held, a cost of 1000 is covered and needs no coins. A cost of
                // 1100 lacks 100 money, one hour of income at 100 an hour, which is 3600 seconds,
                // so 12 coins.
                Assert.Equal(0, BuyAndStart.GetCoinsForCost(new Ware(1000, 0, 0, 0, 0)));
                Assert.Equal(12, BuyAndStart.GetCoinsForCost(new Ware(1100, 0, 0, 0, 0)));
                // 500 money is covered, but 8 missing arms at 12.5 are worth 100 money, again an
                // hour's income and 12 coins. 1000 money is 10 hours, 36000 seconds, so 120 coins.
                Assert.Equal(12, BuyAndStart.GetCoinsForCost(new Ware(500, 8, 0, 0, 0)));
                Assert.Equal(120, BuyAndStart.GetCoinsForMoney(1000));
            }
            finally
            {
                Models.town.wares = wares;
                Models.all.tradePrices["arms"] = armsPrice;
            }
        }

        [Fact]
        public void JobCoinsAreDueForABuildingJobBeyondTheBuilders()
        {
            // Builds a queue entry whose class marks it as a unit job or a building job.
            Town.NextEntry Job(string clazz) => new Town.NextEntry { clazz = clazz, type = "main" };
            var next = Models.town.next;
            var premiumItems = Models.user.premiumItems;
            try
            {
                Models.user.premiumItems = new Dictionary<string, bool>();
                // A unit job needs no builder, so it adds no job coins. Once one building job is
                // queued, the next job costs nextJobCoins.
                Models.town.next = new Dictionary<int, Town.NextEntry> { { 1, Job("unitBattle") } };
                Assert.Equal(0, Models.town.GetJobCoins());
                Models.town.next.Add(2, Job("building"));
                Assert.Equal(Models.con.game.nextJobCoins, Models.town.GetJobCoins());

                // Owning "jobExtra" lets a second building job run free; only the third costs
                // coins.
                Models.user.premiumItems["jobExtra"] = true;
                Assert.Equal(0, Models.town.GetJobCoins());
                Models.town.next.Add(3, Job("building"));
                Assert.Equal(Models.con.game.nextJobCoins, Models.town.GetJobCoins());
            }
            finally
            {
                Models.town.next = next;
                Models.user.premiumItems = premiumItems;
            }
        }

        [Fact]
        public void CameraIsReadyOnlyOnceTheLastViewChangeEnds()
        {
            // Steps the player loop directly, one frame of 1/30 second at a time.
            void Frames(int n) { for (var i = 0; i < n; i++) PlayerLoop.RunFrame(1f / 30); }
            var camera = GameController.instance.town.cameraController;
            var ready = 0;
            // 15 frames is half of the battle view's one-second animation, so the town view change
            // interrupts it.
            camera.SetView(CameraController.BATTLE); // an animation of a second
            Frames(15);
            camera.SetView(CameraController.TOWN);
            camera.OnCameraReady += c => ready++;
            // After 20 more frames, 35 in all, the battle animation would have ended, yet ready
            // has not fired. Only the last change counts.
            Frames(20);
            Assert.Equal(0, ready);
            // After 35 frames, about 1.17 seconds, of the town view change, ready fires once.
            Frames(15);
            Assert.Equal(1, ready);
        }

        [Fact]
        public void UpgradeResourceShowsAnAmountTheTownLacksInTheWarningColor()
        {
            var resource = new GameObject("resource").AddComponent<UpgradeResource>();
            // Written as Color32 bytes and converted to Color, so they compare equal with the
            // text's color.
            Color available = new Color32(0xEB, 0xEB, 0xEB, 0xFF), missing = new Color32(0xC3, 0x5F, 0x5F, 0xFF);

            // 1200 needed with 1000 held is shown shortened as "1.20K" in the warning color; an
            // amount held in full turns the color back.
            resource.SetValues(1200, 1000);
            Assert.Equal("1.20K", resource.amount.text);
            Assert.Equal(missing, resource.amount.color);
            resource.SetValues(1000, 1000);
            Assert.Equal(available, resource.amount.color);
            // 18000 seconds is shown as 5 hours. A time is never short, so it keeps the available
            // color.
            resource.SetTime(18000);
            Assert.Equal("05h 00m", resource.amount.text);
            Assert.Equal(available, resource.amount.color);
            Object.Destroy(resource.gameObject);
        }
    }
}
