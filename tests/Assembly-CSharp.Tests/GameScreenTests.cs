/*
 * Covers the game screen's shared controls through the fixture: the menu's pages, external link
 * and logout, switching between map and town, opening pages by window tag, and the overlay's
 * feedback queue with a pushed event and a tutorial step. Because the fixture's scene is shared
 * with the other classes, tests hide their windows or toggle back before ending.
 */
using System;
using drataVio.models;
using drataVio.models.types;
using drataVio.tutorial;
using prefabs;
using scene;
using scene.ui;
using UnityEngine;
using Xunit;

namespace Tests
{
    // J7, J8, J45 and the window's tag rules: the shared parts of the game screen, as the player drives them.
    [Collection("game")]
    public class GameScreenTests
    {
        private readonly GameFixture _game;

        public GameScreenTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void MenuOpensPagesSitesAndLogsOut()
        {
            _game.Do("call ContentController.ShowWindow menu");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<MenuPage>());

            // The mark confines the checks to what the two calls printed: the opened URL and the
            // logout request.
            var mark = _game.Mark();
            _game.Do("call MenuPage.OpenExternalSite facebook");
            _game.Do("call MenuPage.OnLogoutButtonClick");
            var console = _game.ConsoleSince(mark);
            Assert.Contains("Application.OpenURL: https://www.facebook.com/examplegame", console);
            Assert.Contains("performing logoutUser", console);

            _game.Do("call MenuPage.OnContentButtonClick settings");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<SettingsPage>());
            Window.Hide(false);
        }

        [Fact]
        public void MapAndTownToggle()
        {
            var game = GameController.instance;
            // The starting state is read first, so the test holds whether it begins on the map or
            // in the town.
            var onMap = game.map.gameObject.activeSelf;
            _game.Do("call GameController.ToggleMap");
            Assert.Equal(!onMap, game.map.gameObject.activeSelf);
            Assert.Equal(onMap, game.town.gameObject.activeSelf);
            _game.Do("call GameController.ToggleMap");
            Assert.Equal(onMap, game.map.gameObject.activeSelf);
        }

        [Fact]
        public void WindowTagsOpenPagesAndTabs()
        {
            Window.Show("battleReports.revenges");
            _game.Run(0.2);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<RevengesPage>());
            Window.Hide(false);

            // An unknown tag throws instead of showing nothing.
            var error = Assert.Throws<InvalidOperationException>(() => Window.Show("noSuchPage"));
            Assert.Contains("window tag not found", error.Message);
        }

        [Fact]
        public void PushedEventShowsItsFeedbackAndATutorialStepCompletesOnce()
        {
            if (!Settings.CHAT_GLOBAL.IsEnabled())
            {
                Settings.CHAT_GLOBAL.SetValue(true); // the stand-in pushes to the global room
            }
            UiController.overlay.feedback.Continue(); // a battle left by another test may have held the feedback back
            for (var i = 0; i < 30; i++) // what other tests left queued: messages, tutorial steps, result pages
            {
                UiController.overlay.feedback.Next();
            }
            _game.Run(0.2);
            new drataVio.core.actions.CheckNameExists("Pushing").Run();
            // Built the way the feedback builds it, from the localized rank name, so the check
            // does not depend on the language.
            var rankUp = Models.i18n.Get("feedback.rankUp", "rank", Models.i18n.Get("rank_2"));
            _game.RunUntil(() => _game.Show("FeedbackController").Contains(rankUp));
            _game.Do("call FeedbackController.Next");
            Assert.DoesNotContain(rankUp, _game.Show("FeedbackController")); // closed, its texts hide with its panel

            var step = Tutorial.ShopStep();
            // Recorded before the run: a step already completed earlier must not send
            // setTutorialStepRead again, so the expected count is 0 in that case and 1 otherwise.
            var wasCompleted = step.IsCompleted();
            var mark = _game.Mark();
            UiController.overlay.feedback.AddTutorialStep(step).Show();
            _game.Do("call FeedbackController.Next");
            _game.RunUntil(() => Models.user.tutorialSteps.ContainsKey("shop"));
            // Lets the first completion settle before the same step is queued a second time.
            _game.Run(0.5);
            UiController.overlay.feedback.AddTutorialStep(step).Show();
            _game.Do("call FeedbackController.Next");
            Assert.True(step.IsCompleted());
            Assert.Equal(wasCompleted ? 0 : 1,
                System.Text.RegularExpressions.Regex.Matches(_game.ConsoleSince(mark), "performing setTutorialStepRead").Count);
        }
    }
}
