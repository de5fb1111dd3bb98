/*
 * Drives recruiting, training, the town defense layout and boosters through the UI, as a player
 * would, and checks the limits and prices behind them. The constructor records the active
 * fullscreen page, and Dispose puts the game back: battle view closed, no window, dialog or shop,
 * that page shown. Touch, OpenBuilding and OpenDefense tap objects and then step frames until the
 * expected page is open. FeedbackUntil taps feedback messages away, and Text reads one line of the
 * fixture's Show dump. Tests that change model values restore them in finally, as the game is
 * shared across the "game" collection.
 */
using System.Linq;
using battle;
using drataVio.models;
using prefabs;
using scene;
using scene.ui;
using UnityEngine;
using Xunit;

namespace Tests
{
    // J12-J15: recruiting, training, town defense and boosters, driven as the player drives them, and the rules they rest on.
    [Collection("game")]
    public class UnitsTests : System.IDisposable
    {
        private readonly GameFixture _game;
        /// <summary>
        /// The fullscreen page open when the test began; Dispose restores it.
        /// </summary>
        private readonly string _fullscreen;

        public UnitsTests(GameFixture game)
        {
            _game = game;
            _fullscreen = UiController.overlay.fullscreenWindow.activeTag;
        }

        // leaves the game as it was: the town shown, no window, dialog or shop, the fullscreen page there was before
        public void Dispose()
        {
            // The battle controller also shows the defense layout. When it is active it is hidden,
            // and frames are stepped until it is inactive.
            var battle = GameController.instance.GetBattleController();
            if (battle.IsActive())
            {
                battle.Hide(false);
                _game.RunUntil(() => !battle.IsActive());
            }
            Window.Hide(false);
            Dialog.GetInstance().SlideOut();
            UiController.overlay.shop.Hide();
            // The fullscreen page is replaced only if a test changed it. If none was open before,
            // it is simply hidden.
            if (UiController.overlay.fullscreenWindow.activeTag != _fullscreen)
            {
                UiController.overlay.HideFullscreen();
                if (!string.IsNullOrEmpty(_fullscreen))
                {
                    UiController.overlay.ShowFullscreen(_fullscreen);
                }
            }
        }

        private static T Find<T>(string name) where T : Component
        {
            // First throws when no component of that type has the name, so a missing object fails
            // the test at once.
            return Object.FindObjectsOfType<T>().First(c => c.name == name);
        }

        private string Text(string type, string path)
        {
            // Show writes lines of the form "show: path: value". Carriage returns are trimmed so
            // CRLF output matches, and First throws if the path is absent.
            var prefix = "show: " + path + ": ";
            return _game.Show(type).Split('\n').Select(l => l.TrimEnd('\r')).First(l => l.StartsWith(prefix)).Substring(prefix.Length);
        }

        // taps an object of the town or the battle ground; the tap takes a few frames
        private void Touch(string path, System.Func<bool> done)
        {
            _game.Do("touch " + path);
            _game.RunUntil(done);
        }

        // taps the building in town and its menu's action: a recruit page, the training
        private void OpenBuilding(string type)
        {
            // The menu must be active before its action is clicked; for barracks and defense the
            // action opens the recruit page, for the gym the training.
            Touch("Town/Buildings/" + type, () => UiController.headUpDisplay.buildingMenu.gameObject.activeSelf);
            _game.Do("call BuildingMenu.OnActionClicked");
        }

        private BattleController OpenDefense()
        {
            OpenBuilding("defense");
            // Changing the defense switches to the battle ground. The test waits until the defense
            // layout is active in the hierarchy before positions are touched.
            _game.Do("call RecruitUnitsPage.OnChangeDefenseClicked");
            var battle = GameController.instance.GetBattleController();
            _game.RunUntil(() => battle.battleDefense.gameObject.activeInHierarchy);
            return battle;
        }

        // taps the feedback messages away until the one wanted shows
        private void FeedbackUntil(string text)
        {
            var feedback = UiController.overlay.feedback;
            // Runs once per step: stops when the wanted message is on the panel, otherwise taps
            // the current message away so the next queued one can show.
            _game.RunUntil(() =>
            {
                if (feedback.panel.activeSelf && feedback.messageText.text == text)
                {
                    return true;
                }
                feedback.OnClick();
                return false;
            });
        }

        [Fact]
        public void RecruitedUnitsComeWithAJobThatCoinsFinish()
        {
            OpenBuilding("barracks");
            // The page opens with the most units that can be recruited, at 50 money each, so 3
            // units would show "150".
            var recruit = UnitClass.BATTLE.GetRecruitableUnitCount();
            var units = UnitClass.BATTLE.GetUnitCount();
            Assert.Equal(recruit.ToString(), Text("RecruitUnitsPage", "inputNum/Text"));
            Assert.Equal((50 * recruit).ToString(), Text("RecruitUnitsPage", "money/amount"));
            Assert.Equal(Models.i18n.Get("units.recruit"), Text("RecruitUnitsPage", "btnRecruit/label"));

            _game.Do("call RecruitUnitsPage.OnRecruitButtonClick");
            // The job appears once the server accepts the recruiting. Queued units count against
            // the building, so no more can be recruited.
            _game.RunUntil(() => Models.town.GetNext("unitBattle") != null);
            var job = Models.town.GetNext("unitBattle");
            Assert.Equal(recruit, job.num);
            Assert.Equal(0, UnitClass.BATTLE.GetRecruitableUnitCount());
            // With the job running, the same button offers to finish it for 1 coin, and clicking
            // it asks through a dialog.
            Assert.Equal("Complete for 1 coins", Text("RecruitUnitsPage", "btnRecruit/label"));

            _game.Do("call RecruitUnitsPage.OnRecruitButtonClick");
            Assert.Equal("Buy this for 1 coins?", Dialog.GetInstance().text.text);
            _game.Do("call Dialog.OnOkClicked");
            _game.RunUntil(() => Models.town.GetNext("unitBattle") == null);
            // Finishing adds the recruited units to the count; the building is then full and the
            // label shows the limit.
            Assert.Equal(units + recruit, UnitClass.BATTLE.GetUnitCount());
            Assert.Equal(Models.i18n.Get("units.limitReached"), Text("RecruitUnitsPage", "btnRecruit/label"));
            // Finishing also unlocks a new unit, announced in a feedback message that may follow
            // others.
            FeedbackUntil("New unit unlocked: Engineer");
        }

        [Fact]
        public void TrainedSkillsAreSaved()
        {
            OpenBuilding("gym");
            // A copy, so the values from before the changes can still be compared after the model
            // is updated.
            var saved = Models.town.training["trooper2"].Clone();
            Find<TrainingUnit>("trooper2").OnClick();
            _game.Do("call SkillManager.OnPowerUp");
            _game.Do("call SkillManager.OnPowerUp");
            _game.Do("call SkillManager.OnHealthUp");
            Assert.Equal("Guard", Text("SkillManager", "unitDisplay/unit/title"));
            // Two power clicks show power two points above the saved value.
            Assert.Equal("+" + (saved.power + 2) + "%", Text("SkillManager", "powerDisplay"));

            _game.Do("call SkillManager.OnClickSave");
            // The wait is on health, the last change, because the model changes only when the
            // server answers the save.
            _game.RunUntil(() => Models.town.training["trooper2"].health == saved.health + 1);
            var training = Models.town.training["trooper2"];
            Assert.Equal(new[] { saved.power + 2, saved.health + 1, saved.medEvac }, new[] { training.power, training.health, training.medEvac });
            // The training overview row shows the saved health bonus too.
            Assert.Equal("+" + (saved.health + 1) + "%", Text("Training", "Navigation/trooper2/healthBonus"));
        }

        [Fact]
        public void TownDefenseIsPlacedAndSaved()
        {
            var battle = OpenDefense();
            // Position names count from 1; position 4 is positions[3]. Each touch opens the
            // position's page, and its input sets what that position holds.
            Touch("Battle/DefensePositions/2", Window.IsVisible);
            _game.Do("set BattleDefenseUnitPage.input 0");
            _game.Do("call BattleDefenseUnitPage.OnSubmit");
            Touch("Battle/DefensePositions/4", Window.IsVisible);
            _game.Do("set BattleDefenseUnitPage.input 3");
            _game.Do("call BattleDefenseUnitPage.OnSubmit");
            Assert.Equal("gunner", battle.battleDefense.positions[3].unitModel.type);
            // The click asks through a dialog before adding the booster to the layout.
            Find<BoosterButtonController>("powerDefensive").OnClick();
            _game.Do("call Dialog.OnOkClicked");

            _game.Do("call BattleDefenseController.OnSaveButtonClicked");
            // Saved once the server's town places the gunner at position index 3. The defense
            // boosters then list only powerDefensive.
            _game.RunUntil(() => Models.town.defensePositions["gunner"] == 3);
            Assert.Equal(new[] { "powerDefensive" }, Models.town.defenseBoosters);
            Assert.True(battle.battleDefense.saveStateImage.activeSelf);
            FeedbackUntil(Models.i18n.Get("feedback.hasBeenAttacked"));
            // Next closes the message; tapping it instead would open the battle reports.
            UiController.overlay.feedback.Next(); // closed, not tapped: tapping opens the battle reports
        }

        [Fact]
        public void BoostersAreBoughtAndTooFewCoinsOpenTheCoinShop()
        {
            OpenDefense();
            var button = Find<BoosterButtonController>("healthDefensive");
            button.OnClick();
            _game.Do("set BattleBoosterPage.input 4");
            // 4 charges at 10 coins each cost 40; after buying, 60 coins are left and the button
            // shows the count.
            Assert.Equal("40", Text("BattleBoosterPage", "coinAmount"));
            _game.Do("call BattleBoosterPage.OnSubmit");
            _game.RunUntil(() => Models.user.boosterItems["healthDefensive"] == 4);
            Assert.Equal(60, Models.user.coin);
            Assert.Equal("4", button.countText.text);

            // OnPointerDown alone starts the long press; RunUntil steps frames until the page is
            // visible.
            button.OnPointerDown(); // a long press opens the page of a booster that has charges
            _game.RunUntil(Window.IsVisible);
            _game.Do("set BattleBoosterPage.input 7");
            _game.Do("call BattleBoosterPage.OnSubmit");
            // 7 charges cost 70 coins, more than the 60 left, so the coin shop opens and the count
            // stays 4.
            Assert.True(UiController.overlay.shop.IsActive());
            Assert.Equal(4, Models.user.boosterItems["healthDefensive"]);
        }

        [Fact]
        public void SkillsStayWithinTheirLimitsAndResetsCostHoursOfIncome()
        {
            OpenBuilding("gym");
            Find<TrainingUnit>("gunner").OnClick();
            var skills = Object.FindObjectOfType<SkillManager>();
            // The free points sit between '>' and '<' in the rich text, and this reads that
            // number.
            int Free() => int.Parse(System.Text.RegularExpressions.Regex.Match(skills.freePoints.text, @">(\d+)<").Groups[1].Value);
            var free = Free();
            // 12 clicks stop at the med evac limit of 10, so exactly 10 points are spent.
            for (var i = 0; i < 12; i++)
            {
                skills.OnMedEvacUp();
            }
            Assert.Equal("+10%", skills.medEvacDisplay.text); // maxSkillMedEvac
            Assert.Equal(free - 10, Free());
            // 25 clicks outrun the points left, so power stops at the remaining points and the
            // free points reach 0.
            for (var i = 0; i < 25; i++)
            {
                skills.OnPowerUp();
            }
            Assert.Equal("+" + (free - 10) + "%", skills.powerDisplay.text); // no points left
            Assert.Equal(0, Free());
            // A town update leaves unsaved spending in place; reverting returns all the points.
            Town.MaybeFireChanged(null, Models.town); // a town update keeps the points spent and not yet saved
            Assert.Equal(0, Free());
            skills.OnClickRevertUnit();
            Assert.Equal(free, Free());
            // Power cannot go below the saved value. Zero power is shown as "--".
            Find<TrainingUnit>("trooper").OnClick();
            var saved = Models.town.training["trooper"].power;
            for (var i = 0; i < 25; i++)
            {
                skills.OnPowerDown();
            }
            Assert.Equal(saved > 0 ? "+" + saved + "%" : "--", skills.powerDisplay.text); // not below what is saved
            Assert.Equal(free, Free());

            // 4 hours of income reset a unit, 10 hours all; money short, they cost coins
            Assert.Equal("400", skills.resetUnitCosts.amount.text);
            Assert.Equal("1.00K", skills.resetAllCosts.amount.text);
            Assert.Equal(Models.i18n.Get("resetTraining.all"), skills.resetAllButton.label.text);
            var money = Models.town.wares.money;
            try
            {
                // With no money the resets are priced in coins: 400 money is 14400 seconds, so 48
                // coins; 1000 money is 120 coins.
                Models.town.wares.money = 0;
                Town.MaybeFireChanged(null, Models.town);
                Assert.Equal(Models.i18n.Get("resetTraining.unit") + ": 48", skills.resetUnitButton.label.text);
                Assert.Equal(Models.i18n.Get("resetTraining.all") + ": 120", skills.resetAllButton.label.text);
                _game.Do("call SkillManager.OnClickResetAll");
                _game.Do("call Dialog.OnOkClicked");
                Assert.True(UiController.overlay.shop.IsActive()); // 120 coins are more than the user has
            }
            finally
            {
                // The model change is fired again so the page shows the money-priced resets once
                // more.
                Models.town.wares.money = money;
                Town.MaybeFireChanged(null, Models.town);
            }
        }

        [Fact]
        public void RecruitAmountStaysWithinWhatTheBuildingHolds()
        {
            OpenBuilding("defense");
            var recruit = UnitClass.DEFENSE.GetRecruitableUnitCount();
            Assert.Equal(recruit.ToString(), Text("RecruitUnitsPage", "inputNum/Text"));
            // A number above what the building holds is cut back to the recruitable count.
            _game.Do("set RecruitUnitsPage.inputNum 99");
            Assert.Equal(recruit.ToString(), Text("RecruitUnitsPage", "inputNum/Text"));

            // Zero units disables the button; a click then opens no dialog.
            _game.Do("set RecruitUnitsPage.inputNum 0");
            var page = Object.FindObjectOfType<RecruitUnitsPage>();
            Assert.False(page.btnRecruit.interactable);
            _game.Do("call RecruitUnitsPage.OnRecruitButtonClick");
            Assert.False(Dialog.GetInstance().gameObject.activeSelf);

            // Moving the slider to 2 sets the input; defense units cost 400 money each, so 800,
            // and take one minute.
            _game.Do("set RecruitUnitsPage.sliderNum 2");
            Assert.Equal("2", Text("RecruitUnitsPage", "inputNum/Text"));
            Assert.Equal("800", Text("RecruitUnitsPage", "money/amount"));
            Assert.Equal("01m 00s", Text("RecruitUnitsPage", "time/amount"));
            try
            {
                // The premium item cuts the time by 20%: 60 seconds become 48. OnSliderChanged
                // recomputes the shown values.
                Models.user.premiumItems["timeUnits"] = true; // 20% faster
                page.OnSliderChanged();
                Assert.Equal("00m 48s", Text("RecruitUnitsPage", "time/amount"));
            }
            finally
            {
                Models.user.premiumItems.Remove("timeUnits");
                page.OnSliderChanged();
            }

            // more than the money pays: the rest in coins, after asking
            _game.Do("set RecruitUnitsPage.inputNum " + recruit);
            // The coins price only the money the town lacks for the full number of units at 400
            // each.
            var coins = BuyAndStart.GetCoinsForMoney(400 * recruit - Models.town.wares.money);
            Assert.Equal("Recruit now for " + coins + " coins", Text("RecruitUnitsPage", "btnRecruit/label"));
            _game.Do("call RecruitUnitsPage.OnRecruitButtonClick");
            Assert.Equal("Buy this for " + coins + " coins?", Dialog.GetInstance().text.text);
            // Cancelling the dialog leaves no defense recruiting job.
            _game.Do("call Dialog.OnCancelClicked");
            Assert.Null(Models.town.GetNext("unitDefense"));
        }

        [Fact]
        public void DefensePositionTakesOnlyTheUnitsLeftOver()
        {
            var positions = OpenDefense().battleDefense.positions;
            // All defense units stand on positions, so the held amounts add up to the unit count.
            var held = Enumerable.Range(0, positions.Length).Where(i => positions[i].unitModel != null).ToArray();
            var empty = Enumerable.Range(0, positions.Length).First(i => positions[i].unitModel == null);
            int Amount(int i) => positions[i].unitModel == null ? 0 : positions[i].unitModel.amount;
            Assert.Equal(UnitClass.DEFENSE.GetUnitCount(), held.Sum(Amount)); // all units stand
            var first = Amount(held[0]);
            var freed = Amount(held[1]);

            // Asking 99 for the first held position leaves it unchanged, as the other positions
            // hold the remaining units.
            Touch("Battle/DefensePositions/" + (held[0] + 1), Window.IsVisible);
            _game.Do("set BattleDefenseUnitPage.input 99");
            _game.Do("call BattleDefenseUnitPage.OnSubmit");
            Assert.Equal(first, Amount(held[0])); // the other positions hold the rest

            // Emptying the second position frees its units; the first can then take its own plus
            // the freed ones, and the input cuts 99 back to that sum.
            Touch("Battle/DefensePositions/" + (held[1] + 1), Window.IsVisible);
            _game.Do("set BattleDefenseUnitPage.input 0");
            _game.Do("call BattleDefenseUnitPage.OnSubmit");
            Assert.Equal(0, Amount(held[1]));
            Touch("Battle/DefensePositions/" + (held[0] + 1), Window.IsVisible);
            _game.Do("set BattleDefenseUnitPage.input 99");
            Assert.Equal((first + freed).ToString(), Text("BattleDefenseUnitPage", "input/Text"));
            _game.Do("call BattleDefenseUnitPage.OnSubmit");
            Assert.Equal(first + freed, Amount(held[0]));

            // With no units left, touching an empty position opens no page, so the wait is only
            // for the touch to end.
            Touch("Battle/DefensePositions/" + (empty + 1), () => Input.touchCount == 0); // nothing left to place: no page
            Assert.False(Window.IsVisible());
        }
    }
}
