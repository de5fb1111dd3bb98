/*
 * Checks what the game has done once it has started: the device token and user ID it received, the
 * constants and i18n files written under persistentDataPath/data, the loaded payment offer and the
 * push registration. It also checks the fullscreen pages that blocked and outdated answers open.
 * The second test restores the fullscreen page it found, because later tests share the same game.
 */
using System.IO;
using drataVio;
using drataVio.core.actions;
using drataVio.models;
using scene.ui;
using Xunit;

namespace Tests
{
    // J1 and J44: the game started as the player starts it, against the server stand-in.
    [Collection("game")]
    public class StartTests
    {
        private readonly GameFixture _game;

        public StartTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void StartIdentifiesTheDeviceAndOpensTheNameScreen()
        {
            Assert.Equal("stand-in-device-token-1001", App.instance.deviceIdentifier.GetToken());
            Assert.Equal(1001, Models.user.userID);
            var files = Directory.GetFiles(Path.Combine(UnityEngine.Application.persistentDataPath, "data"));
            Assert.Contains(files, f => Path.GetFileName(f).StartsWith("constants-"));
            Assert.Contains(files, f => Path.GetFileName(f).StartsWith("i18n_"));
            // The offer and the push registration can arrive after start, so the test steps frames
            // until each appears. ConsoleSince(0) reads the whole console.
            _game.RunUntil(() => Models.payment.offer.percent == 50);
            _game.RunUntil(() => _game.ConsoleSince(0).Contains("performing setDevicePush"));
            // The name screen is expected only while the user has no name; a user who already has
            // one does not see it.
            if (string.IsNullOrEmpty(Models.user.name))
            {
                Assert.Equal("nameOrLogin", UiController.overlay.fullscreenWindow.activeTag);
            }
        }

        [Fact]
        public void BlockedAndOutdatedAnswersOpenTheirScreens()
        {
            var before = UiController.overlay.fullscreenWindow.activeTag;
            new CheckNameExists("Blocked").Run();
            _game.RunUntil(() => UiController.overlay.fullscreenWindow.activeTag == "userBlocked");
            new CheckNameExists("Outdated").Run();
            _game.RunUntil(() => UiController.overlay.fullscreenWindow.activeTag == "updateWarning");
            // Hides the update warning and shows again whatever page was open before, or none if
            // there was none.
            UiController.overlay.HideFullscreen();
            if (!string.IsNullOrEmpty(before))
            {
                UiController.overlay.ShowFullscreen(before);
            }
        }
    }
}
