/*
 * Plays the battle flows through the fixture's commands: map sectors, the duel page, the attack
 * screen, live and replayed battles to their reports, and reports leading to revenge. The helpers
 * wrap the waits each flow needs. StartScreenFor waits until the attack screen is active and its
 * fade has ended. LeaveBattle and Left wait until the battle controller is inactive, no fade is
 * running and the caller's destination check holds. Tests that expect a battle report first hide
 * any fullscreen page with HideFullscreen and reopen it at the end with ShowFullscreen, since the
 * collection's tests share one session.
 */
using System;
using System.Linq;
using Assets.scripts.models;
using battle;
using battle.play;
using battle.start;
using drataVio.models;
using drataVio.models.profiles;
using prefabs;
using scene;
using scene.ui;
using Xunit;
using static Tests.GameFixture;
using Object = UnityEngine.Object;

namespace Tests
{
    // J17-J22: the map's sectors, the duel, the attack screen, battles played and replayed, reports and revenge, as the
    // player drives them against the stand-in's data (its map has sector 1 left to liberate; battle 7001 liberates it).
    [Collection("game")]
    public class BattleTests
    {
        /// <summary>
        /// The shared session fixture, passed in by xunit for the "game" collection.
        /// </summary>
        private readonly GameFixture _game;

        public BattleTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// The map counts as shown when its game object is active; ToggleMap flips that state, so
        /// ShowMap calls it only when the state differs.
        /// </summary>
        private static bool OnMap => GameController.instance.map.gameObject.activeSelf;

        private void ShowMap(bool map)
        {
            if (OnMap != map)
            {
                _game.Do("call GameController.ToggleMap");
            }
        }

        // a fullscreen page another test left open (the name screen of a user without a name) would hide the battle's report
        private static string HideFullscreen()
        {
            // Returns the tag so the caller can reopen the page; an empty or null tag means none
            // was open, and ShowFullscreen then does nothing.
            var tag = UiController.overlay.fullscreenWindow.activeTag;
            UiController.overlay.HideFullscreen();
            return tag;
        }

        private static void ShowFullscreen(string tag)
        {
            if (!string.IsNullOrEmpty(tag))
            {
                UiController.overlay.ShowFullscreen(tag);
            }
        }

        private void OpenSector(int sector)
        {
            ShowMap(true);
            // Regions cycle with the iteration: iteration 1 gives Region0, and iteration 2 gives
            // Region1 whenever ITERATIONS_PER_MAP is above 1.
            var region = (Models.user.iteration - 1) % Map.ITERATIONS_PER_MAP;
            // The region is touched before the sector inside it, and the sector page is waited for
            // because it does not open at once.
            _game.Do($"touch Map/Regions/Region{region}/Region");
            _game.Do($"touch Map/Regions/Region{region}/Sectors/Sector{sector}");
            _game.RunUntil(() => Active<SectorDetailsPage>() != null);
        }

        // the screen fades in the battle ground; a tap before the fade is over would be lost (as in the game)
        private void StartScreenFor(string command)
        {
            _game.Do(command);
            _game.RunUntil(() => Active<BattleStartController>() != null && Active<ScreenFader>() == null);
        }

        private void LeaveBattle(string command, Func<bool> arrived)
        {
            _game.Do(command);
            Left(arrived);
        }

        private void Left(Func<bool> arrived)
        {
            // All three must hold: the battle controller inactive, the caller's destination
            // reached and no fade running, or the next command could be lost.
            _game.RunUntil(() => !GameController.instance.GetBattleController().IsActive() && arrived() && Active<ScreenFader>() == null);
        }

        // the report's close button (its listeners are the code's, the player has no command for them)
        private static void CloseReport()
        {
            // Invokes the button's onClick listeners directly, as a tap would.
            UiController.overlay.battleReport.closeButton.onClick.Invoke();
        }

        [Fact]
        public void SectorShowsItsOpponentAndLeadsToTheAttackScreen()
        {
            OpenSector(1);
            // The opponent's total is the sum over the sector's unit entries; the same number must
            // appear on the sector page and as the start count on the attack screen.
            var units = Models.map.sectors[1].units.Values.Sum();
            Assert.Contains("_txtUnitNum: " + units, _game.Show("SectorDetailsPage"));
            Assert.Contains("money/amount: " + Models.map.GetSectorLoot(1).money, _game.Show("SectorDetailsPage"));

            StartScreenFor("call SectorDetailsPage.OnStartBattle");
            Assert.Contains("opponentNamePlate/start: " + units, _game.Show("BattleStartController"));
            // Leaving a sector's attack screen returns to the map, which is then closed again.
            LeaveBattle("call BattleController.Hide", () => OnMap);
            ShowMap(false);
        }

        [Fact]
        public void DuelShowsTheOpponentAndLeadsToTheAttackScreen()
        {
            ShowMap(false);
            _game.Do("call GameController.ShowPvPDetails");
            _game.RunUntil(() => Active<PvPDetailsPage>() != null);
            Assert.Contains("_txtOpponentName: Bruno", _game.Show("PvPDetailsPage"));
            // The protection hint is shown exactly when the user holds a pvpProtection duration
            // item.
            Assert.Equal(Models.user.durationItems.ContainsKey("pvpProtection"), Active<PvPDetailsPage>().PvPProtectionHint.gameObject.activeSelf);

            // From the duel, the attack screen names the same opponent, and leaving it returns to
            // the main view rather than the map.
            StartScreenFor("call PvPDetailsPage.OnStartBattle");
            Assert.Contains("opponentNamePlate/username: Bruno", _game.Show("BattleStartController"));
            LeaveBattle("call BattleController.Hide", () => !OnMap);
        }

        [Fact]
        public void DuelOpponentChangeSpendsAFreeChangeFirstThenCoins()
        {
            _game.Do("call GameController.ShowPvPDetails");
            _game.RunUntil(() => Active<PvPDetailsPage>() != null);

            // With one free token, the first change uses it, says so in the dialog and leaves 0,
            // so the next change is priced at duelChangeCoins.
            Models.user.changeOpponentToken = 1;
            var mark = _game.Mark();
            _game.Do("call PvPDetailsPage.OnChangeOpponent");
            Assert.Equal(Models.i18n.Get("map.changeFree.text", "tokens", 1), Dialog.GetInstance().text.text);
            _game.Do("call Dialog.OnOkClicked");
            // Waits until the page shows the next opponent, which proves the change was answered.
            _game.RunUntil(() => _game.Show("PvPDetailsPage").Contains("_txtOpponentName: Carla"));
            Assert.Contains("performing changeDuelOpponentWithToken", _game.ConsoleSince(mark));
            Assert.Equal(0, Models.user.changeOpponentToken);

            mark = _game.Mark();
            _game.Do("call PvPDetailsPage.OnChangeOpponent");
            Assert.Equal(Models.i18n.Get("map.change.text", "coins", Models.con.game.duelChangeCoins), Dialog.GetInstance().text.text);
            _game.Do("call Dialog.OnOkClicked");
            _game.RunUntil(() => _game.Show("PvPDetailsPage").Contains("_txtOpponentName: Dario"));
            Assert.Contains("performing changeDuelOpponent took", _game.ConsoleSince(mark));
            // Closes the duel details window this test opened.
            Window.Hide(false);
        }

        [Fact]
        public void RunningDuelOpensItsBattleInsteadOfTheDetails()
        {
            var fullscreen = HideFullscreen();
            // A running duel in activeBattles, keyed by the duel's sector id, makes ShowPvPDetails
            // open that battle's play screen instead of the details page; finally removes it so
            // other tests see no running duel.
            Models.map.activeBattles[Duel.SECTOR_ID] = new Map.ActiveBattle { sectorID = Duel.SECTOR_ID, battleID = 6002, dtEnd = DateTime.UtcNow };
            try
            {
                _game.Do("call GameController.ShowPvPDetails");
                _game.RunUntil(() => Active<BattlePlayController>() != null);
                Assert.Null(Active<PvPDetailsPage>());
                Assert.Contains("ownNamePlate/username: Vasco", _game.Show("BattlePlayController"));
                LeaveBattle("call BattlePlayController.OnCloseClick", () => OnMap);
            }
            finally
            {
                Models.map.activeBattles.Remove(Duel.SECTOR_ID);
                ShowMap(false);
                ShowFullscreen(fullscreen);
            }
        }

        [Fact]
        public void AttackNeedsAUnitThenItsLiveBattleIsPlayedToItsResult()
        {
            _game.Named(); // the name screen would cover a battle's report too
            var fullscreen = HideFullscreen();
            OpenSector(1);
            StartScreenFor("call SectorDetailsPage.OnStartBattle");

            var mark = _game.Mark();
            // With no units placed, starting is refused with errNoAttackUnits, and no startBattle
            // request is made.
            _game.Do("call BattleStartController.OnStartButtonClicked");
            Assert.Equal(Models.i18n.Get("errNoAttackUnits"), Dialog.GetInstance().text.text);
            _game.Do("call Dialog.OnOkClicked");
            // Touching start position 1 opens the unit page; after 6 are submitted the attack
            // screen shows them in the own plate's losses field, and still no request has gone
            // out.
            _game.Do("touch Battle/StartPositions/1");
            _game.RunUntil(() => Active<BattleStartUnitPage>() != null);
            Assert.Contains("Title: Position: 1", _game.Show("Window")); // positions are numbered from 0
            _game.Do("set BattleStartUnitPage.input 6");
            _game.Do("call BattleStartUnitPage.OnSubmit");
            Assert.Contains("ownNamePlate/losses: 6", _game.Show("BattleStartController"));
            Assert.DoesNotContain("performing startBattle", _game.ConsoleSince(mark));

            _game.Do("call BattleStartController.OnStartButtonClicked");
            _game.RunUntil(() => Active<BattlePlayController>() != null);
            // Starting marks sector 1's battle as active until its result arrives.
            Assert.True(Models.map.sectors[1].IsBattleActive());
            // the rounds are played; at its end the live battle's result comes with Refresh (a BattleReportEvent)
            _game.RunUntil(() => UiController.overlay.fullscreenWindow.activeTag == "battleReport", 40);
            Assert.Contains("performing refresh", _game.ConsoleSince(mark));
            var report = _game.Show("BattleReport");
            Assert.Contains("resultText: " + Models.i18n.Get("battle.result.win.text"), report);
            // The win leaves 0 of the opponent's 7 units at position 1, and the sector's battle is
            // no longer active.
            Assert.Contains("opponentRemainingUnits/1/unitNumbers: 0/7", report);
            Assert.False(Models.map.sectors[1].IsBattleActive());

            CloseReport();
            Left(() => OnMap);
            // the region's last sector is liberated: its liberation shows in its turn among the feedback
            for (var i = 0; i < 20 && Active<SectorLiberation>() == null; i++)
            {
                // Steps through the feedback at most 20 times, stopping as soon as the sector
                // liberation is shown.
                _game.Do("call FeedbackController.Next");
            }
            Assert.Contains("_txtRegionName: " + Models.map.GetRegionName(1), _game.Show("SectorLiberation"));
            // Liberating the region's last sector moves the user on to iteration 2.
            Assert.Equal(2, Models.user.iteration);
            _game.Do("call FeedbackController.Next");
            ShowMap(false);
            ShowFullscreen(fullscreen);
        }

        [Fact]
        public void ReplayedBattleIsPlayedAgainToItsReport()
        {
            var fullscreen = HideFullscreen();
            ShowMap(false);
            _game.Do("call ContentController.ShowWindow battleReports");
            // The reports list has two entries; battle 6001's entry is found by its id rather than
            // by its position.
            _game.RunUntil(() => Object.FindObjectsOfType<BattleEntry>().Length == 2);
            var entry = Array.FindIndex(Object.FindObjectsOfType<BattleEntry>(), e => e.battleID == 6001);
            _game.Do($"call BattleEntry#{entry}.OnButtonClicked");
            _game.RunUntil(() => UiController.overlay.fullscreenWindow.activeTag == "battleReport");

            _game.Do("call BattleReport.OnPlay");
            _game.RunUntil(() => Active<BattlePlayController>() != null);
            Assert.Null(Active<BattleReportsPage>());
            Assert.Contains("opponentNamePlate/start: 16", _game.Show("BattlePlayController"));
            // Waits for the opponent's count to reach 0 and then for the report; the second
            // argument gives each wait its own limit.
            _game.RunUntil(() => _game.Show("BattlePlayController").Contains("opponentNamePlate/current: 0"), 30);
            _game.RunUntil(() => UiController.overlay.fullscreenWindow.activeTag == "battleReport", 10);
            Assert.Contains("myRemainingUnits/1/unitNumbers: 8/10", _game.Show("BattleReport"));
            CloseReport();
            Left(() => !OnMap);
            ShowFullscreen(fullscreen);
        }

        [Fact]
        public void ReplayedRaidShowsEachShotsLossesWithinItsTurn()
        {
            var fullscreen = HideFullscreen();
            ShowMap(false);
            // Replays battle 6002 straight through the battle controller with no return flag, so
            // leaving it lands on the main view.
            GameController.instance.GetBattleController().ShowBattlePlay(6002, BattleReturnFlag.None);
            // Waits for an engineer to start shooting, then 2.5 seconds of game time for that
            // shot's sub-turn, before reading the count.
            _game.RunUntil(() => Object.FindObjectsOfType<UnitController>().Any(u => u.model?.type == "engineer" && u.shooting), 20);
            var start = UnityEngine.Time.time;
            _game.RunUntil(() => UnityEngine.Time.time >= start + 2.5f); // a shot's sub-turn
            Assert.Contains("opponentNamePlate/current: 2", _game.Show("BattlePlayController")); // the first turn's 2 + 1 kills
            _game.RunUntil(() => UiController.overlay.fullscreenWindow.activeTag == "battleReport", 30);
            Assert.Contains("ownNamePlate/losses: 2", _game.Show("BattlePlayController")); // the defender's 2 shots, the last as it falls
            CloseReport();
            Left(() => !OnMap);
            ShowFullscreen(fullscreen);
        }

        [Fact]
        public void RaidByAnNpcIsPlayed()
        {
            var fullscreen = HideFullscreen();
            ShowMap(false);
            GameController.instance.GetBattleController().ShowBattlePlay(6003, BattleReturnFlag.None);
            _game.RunUntil(() => Active<BattlePlayController>() != null && Active<ScreenFader>() == null);
            // The NPC raid starts with 6 opposing units, and its report shows 5 of 6 own units
            // left at position 1.
            Assert.Contains("opponentNamePlate/start: 6", _game.Show("BattlePlayController"));
            _game.RunUntil(() => UiController.overlay.fullscreenWindow.activeTag == "battleReport", 30);
            Assert.Contains("myRemainingUnits/1/unitNumbers: 5/6", _game.Show("BattleReport")); // the report of a raid by no user
            CloseReport();
            Left(() => !OnMap);
            ShowFullscreen(fullscreen);
        }

        [Fact]
        public void LeavingABattleGoesWhereItsCallerSaid()
        {
            var battle = GameController.instance.GetBattleController();
            var sector = Models.map.sectors[1];
            // A target built from sector 1's own units and positions with an NPC profile, so the
            // attack screen opens without any details page.
            var target = new BattleTargetModel(sector.sectorID, new NpcProfile(), sector.units, sector.positions, "default");

            // The return flags decide where Hide leads: RETURN_TO_MAP with OPEN_REPORTS shows the
            // map with the reports page over it, and None returns to the main view with no window
            // left open.
            battle.ShowBattleStart(target, BattleReturnFlag.RETURN_TO_MAP | BattleReturnFlag.OPEN_REPORTS);
            _game.RunUntil(() => Active<BattleStartController>() != null && Active<ScreenFader>() == null);
            LeaveBattle("call BattleController.Hide", () => OnMap && Active<BattleReportsPage>() != null);
            Window.Hide(false);

            battle.ShowBattleStart(target, BattleReturnFlag.None);
            _game.RunUntil(() => Active<BattleStartController>() != null && Active<ScreenFader>() == null);
            LeaveBattle("call BattleController.Hide", () => !OnMap);
            Assert.False(Window.IsVisible());
        }

        [Fact]
        public void ReportsListTheBattlesAndADefeatOffersRevenge()
        {
            var fullscreen = HideFullscreen();
            _game.Do("call ContentController.ShowWindow battleReports");
            _game.RunUntil(() => Object.FindObjectsOfType<BattleEntry>().Length == 2);
            var list = _game.Show("BattleReportsPage");
            // Entries are numbered in list order: entry 0 is the lost defense against a player,
            // and entry 1 is the won battle against an NPC.
            Assert.Contains("0/opponentName: Vasco", list);
            Assert.Contains("0/stateButtonText: " + Models.i18n.Get("lose"), list);
            Assert.Contains("1/opponentName: " + Models.i18n.Get("npc"), list);
            Assert.Contains("1/stateButtonText: " + Models.i18n.Get("win"), list);

            var entry = Array.FindIndex(Object.FindObjectsOfType<BattleEntry>(), e => e.battleID == 6002);
            _game.Do($"call BattleEntry#{entry}.OnButtonClicked");
            _game.RunUntil(() => UiController.overlay.fullscreenWindow.activeTag == "battleReport");
            Assert.Contains("resultText: " + Models.i18n.Get("battle.result.defenseLose.text"), _game.Show("BattleReport"));
            // A lost defense shows the revenge button; it opens the revenge details and closes the
            // report's fullscreen page.
            Assert.True(UiController.overlay.battleReport.startRevenge.gameObject.activeSelf);

            _game.Do("call BattleReport.OnRevengeButtonClicked");
            _game.RunUntil(() => Active<RevengeDetailsPage>() != null);
            Assert.Contains("txtOpponentName: Vasco", _game.Show("RevengeDetailsPage"));
            Assert.False(UiController.overlay.fullscreenWindow.IsVisible());
            Window.Hide(false);
            ShowFullscreen(fullscreen);
        }

        [Fact]
        public void RevengeShowsTheAttackerAndLeadsToTheAttackScreenAndBack()
        {
            ShowMap(false);
            // Opens the reports window on its revenges tab.
            _game.Do("call ContentController.ShowWindow battleReports.revenges");
            _game.RunUntil(() => Active<RevengeEntry>() != null);
            _game.Do("call RevengeEntry.OnButtonClicked");
            _game.RunUntil(() => Active<RevengeDetailsPage>() != null);
            var details = _game.Show("RevengeDetailsPage");
            Assert.Contains("txtOpponentName: Vasco", details);
            Assert.Contains("txtUnitNum: 12", details);

            // ReturnToList goes back to the revenges list; the details are opened again before the
            // attack is started.
            _game.Do("call RevengeDetailsPage.ReturnToList");
            _game.RunUntil(() => Active<RevengesPage>() != null);
            _game.Do("call RevengeEntry.OnButtonClicked");
            _game.RunUntil(() => Active<RevengeDetailsPage>() != null);
            StartScreenFor("call RevengeDetailsPage.OnStartBattle");
            Assert.Contains("opponentNamePlate/username: Vasco", _game.Show("BattleStartController"));
            // Leaving a revenge attack returns to the battle reports page, which is then hidden.
            LeaveBattle("call BattleController.Hide", () => Active<BattleReportsPage>() != null);
            Window.Hide(false);
        }
    }
}
