/*
 * Drives the settings page through the fixture's text commands. It checks what each row's button
 * does to the user model, to device preferences and to the requests logged on the console. Every
 * test runs inside OnSettingsPage, which opens the page first. Whatever the outcome, it then hides
 * the window and brings back the fullscreen page that was showing, because the tests in the "game"
 * collection share one session. Requests are checked by taking a console Mark before an action and
 * searching ConsoleSince(mark) for "performing ..." lines. Results that come later are awaited
 * with RunUntil rather than asserted at once.
 */
using System;
using drataVio.core.actions;
using drataVio.core.serverEvent;
using drataVio.models;
using drataVio.models.types;
using prefabs;
using scene;
using scene.audio;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    // J4-J6 and the settings' rule, from the settings page as the player opens it, in the shared game session.
    [Collection("game")]
    public class AccountTests
    {
        /// <summary>
        /// The shared session fixture, passed in by xunit for the "game" collection; every command,
        /// wait and console read goes through it.
        /// </summary>
        private readonly GameFixture _game;

        public AccountTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Tag of the fullscreen page on show; the linking test expects it to be empty once the
        /// credentials have been saved.
        /// </summary>
        private static string FullscreenTag => UiController.overlay.fullscreenWindow.activeTag;

        private static Dialog Dialog => Dialog.GetInstance();

        // Runs the test on the settings page; closes it and brings back the fullscreen page that was open.
        private void OnSettingsPage(Action test)
        {
            // Captured before opening, so the finally block can tell whether the test left a
            // different fullscreen page up.
            var before = FullscreenTag;
            _game.Do("call ContentController.ShowWindow settings");
            try
            {
                test();
            }
            finally
            {
                // Runs even when an assertion throws, so a failing test does not leave the
                // settings window over the next test.
                Window.Hide(false);
                // Restores only when a page was open before and another now shows; with nothing
                // open before, nothing is reopened.
                if (!string.IsNullOrEmpty(before) && FullscreenTag != before)
                {
                    UiController.overlay.ShowFullscreen(before);
                }
            }
        }

        // Taps the switch of that setting.
        private void Toggle(string setting)
        {
            // The index into FindObjectsOfType's array becomes the "#n" suffix that picks which
            // SettingsEntity instance the call command targets.
            var row = Array.FindIndex(Object.FindObjectsOfType<SettingsEntity>(), r => r.settingName == setting);
            _game.Do("call SettingsEntity#" + row + ".OnButtonClicked");
        }

        [Fact]
        public void LinkingSavesTheEmailAndTheSignInServicesAnswerNotSignedIn()
        {
            OnSettingsPage(() =>
            {
                // The web-account row opens the addCredentials fullscreen page.
                _game.Do("call WebAccountSettingEntity.OnButtonClicked");
                Assert.Equal("addCredentials", FullscreenTag);
                // Marked before the first submit, so the check below sees only what that submit
                // logged.
                var mark = _game.Mark();
                _game.Do("set AddCredentials.emailInput a@b");
                _game.Do("call AddCredentials.OnAddCredentialsClicked");
                // The malformed address is turned away on the page itself: the input turns red,
                // the page stays up and no addCredentials request is logged.
                Assert.Equal(Color.red, Object.FindObjectOfType<prefabs.AddCredentials>().emailInput.GetComponent<Image>().color);
                Assert.Equal("addCredentials", FullscreenTag);
                Assert.DoesNotContain("performing addCredentials", _game.ConsoleSince(mark));

                _game.Do("set AddCredentials.emailInput rocco@example.com");
                _game.Do("call AddCredentials.OnAddCredentialsClicked");
                // The user model changes only once the request is answered, so the test waits
                // instead of asserting straight away.
                _game.RunUntil(() => Models.user.email == "rocco@example.com" && Models.user.hasEmail);
                Assert.Equal(Models.i18n.Get("addCredentialsSuccessfulTitle"), Dialog.title.text);
                // A successful save closes the fullscreen page and shows a success dialog in its
                // place.
                Assert.Empty(FullscreenTag);
                _game.Do("call Dialog.OnOkClicked");

                mark = _game.Mark();
                // The first sign-in service logs a cancelled login and sends no
                // addCredentialsFacebook request.
                _game.Do("call FacebookSettingEntity.OnButtonClicked");
                Assert.Contains("Facebook: login cancelled", _game.ConsoleSince(mark));
                Assert.DoesNotContain("performing addCredentialsFacebook", _game.ConsoleSince(mark));
                // The second service answers with a not-connected dialog; after both, neither link
                // flag is set on the user.
                _game.Do("call PlayAccountSettingEntity.OnButtonClicked");
                Assert.Equal(Models.i18n.Get("googlePlayNotConnectedText"), Dialog.text.text);
                _game.Do("call Dialog.OnOkClicked");
                Assert.False(Models.user.hasFacebook || Models.user.hasPlayAccount);
            });
        }

        [Fact]
        public void SettingsSwitchTheChatOverlayAndTheGlobalRoom()
        {
            OnSettingsPage(() =>
            {
                // The page dump lists each element as path: text, so the global chat row's label
                // can be matched directly.
                Assert.Contains("chat_global/labelText: Global chat", _game.Show("SettingsPage"));
                var chatOverlay = GameController.instance.chatOverlay.gameObject;
                // Earlier tests may have left the overlay either way, so each toggle is checked
                // against the starting state, and the second toggle restores it.
                var overlayOn = Settings.CHAT_OVERLAY.IsEnabled();
                Toggle("chat");
                Assert.Equal(!overlayOn, chatOverlay.activeSelf);
                Toggle("chat");
                Assert.Equal(overlayOn, chatOverlay.activeSelf);

                // the stand-in answers the name "Pushing" with an event pushed to the room "global"
                var pushed = 0;
                // Counts the pushed events; the handler is removed in finally so it cannot count
                // anything in later tests.
                RankUpEvent.OnRankUpEventEventDelegate onRankUp = e => pushed++;
                RankUpEvent.On += onRankUp;
                try
                {
                    // Switches the global room off whatever its starting state, so the first
                    // request's push must be missed.
                    if (Settings.CHAT_GLOBAL.IsEnabled())
                    {
                        Toggle("chat_global");
                    }
                    Assert.Contains("chat_global/buttonText: Off", _game.Show("SettingsPage"));
                    new CheckNameExists("Pushing").Run();
                    // Lets the session run briefly so a push would have time to arrive; none may.
                    _game.Run(1);
                    Assert.Equal(0, pushed);

                    Toggle("chat_global");
                    new CheckNameExists("Pushing").Run();
                    // With the room back on, the same request must produce exactly one push.
                    _game.RunUntil(() => pushed == 1);
                }
                finally
                {
                    RankUpEvent.On -= onRankUp;
                }
            });
        }

        [Fact]
        public void DeleteAndResetAskFirstThenRunOnTheServer()
        {
            OnSettingsPage(() =>
            {
                var mark = _game.Mark();
                _game.Do("call DeleteAccountSettingEntity.OnButtonClicked");
                Assert.Equal(Models.i18n.Get("deleteAccountDialogText"), Dialog.text.text);
                // Cancelling closes the dialog, and no deleteUser request is logged.
                _game.Do("call Dialog.OnCancelClicked");
                Assert.False(Dialog.gameObject.activeSelf);
                Assert.DoesNotContain("performing deleteUser", _game.ConsoleSince(mark));
                _game.Do("call DeleteAccountSettingEntity.OnButtonClicked");
                _game.Do("call Dialog.OnOkClicked");
                _game.RunUntil(() => _game.ConsoleSince(mark).Contains("performing deleteUser"));
                // After the confirmed deletion the app logs Application.Quit; a dialog still open
                // afterwards is dismissed with Cancel.
                Assert.Contains("Application.Quit", _game.ConsoleSince(mark));
                _game.Do("call Dialog.OnCancelClicked");

                mark = _game.Mark();
                // The version is kept so the test can show that the reset reached the server and
                // the refreshed user is newer.
                var version = Models.user.version;
                _game.Do("call ResetAccountSettingEntity.OnButtonClicked");
                Assert.Equal(Models.i18n.Get("resetAccountDialogText"), Dialog.text.text);
                _game.Do("call Dialog.OnOkClicked");
                // Waits for the refresh line; by then the resetUser line must already be in the
                // log.
                _game.RunUntil(() => _game.ConsoleSince(mark).Contains("performing refresh"));
                Assert.Contains("performing resetUser", _game.ConsoleSince(mark));
                Assert.Contains("Application.Quit", _game.ConsoleSince(mark));
                Assert.True(Models.user.version > version);
                // The reset user has 0 rank points and 1500 money, and no dialog is left open.
                Assert.Equal(0, Models.user.rankPoints);
                Assert.Equal(1500, Models.town.wares.money);
                Assert.False(Dialog.gameObject.activeSelf);
            });
        }

        [Fact]
        public void LocalSettingsStayOnTheDeviceUserSettingsGoToTheServer()
        {
            OnSettingsPage(() =>
            {
                var mark = _game.Mark();
                // Music is a device setting: a toggle writes setting_music to PlayerPrefs and sets
                // the mixer's musicVol, and no modifyUser request goes out.
                var music = Settings.MUSIC.IsEnabled();
                Toggle("music");
                Assert.Equal(music ? 0 : 1, PlayerPrefs.GetInt("setting_music"));
                Object.FindObjectOfType<SoundController>().master.GetFloat("musicVol", out var volume);
                // For example, music on before the toggle gives 0 and VOLUME_OFF; music off before
                // gives 1 and -8.
                Assert.Equal(music ? SoundController.VOLUME_OFF : -8, volume);
                Toggle("music");
                Assert.Equal(music, Settings.MUSIC.IsEnabled());
                Assert.DoesNotContain("performing modifyUser", _game.ConsoleSince(mark));

                // Push messages are a user setting: each toggle sends modifyUser, raises the
                // user's version and lands in user.settings, never in PlayerPrefs.
                var push = Settings.PUSH_MESSAGES.IsEnabled();
                var version = Models.user.version;
                Toggle("pushMessages");
                _game.RunUntil(() => Models.user.version > version);
                Assert.Equal(!push, Models.user.settings["pushMessages"]);
                Assert.Contains("performing modifyUser", _game.ConsoleSince(mark));
                Assert.False(PlayerPrefs.HasKey("setting_pushMessages"));
                Toggle("pushMessages");
                // The second toggle needs a second version step, hence version + 1.
                _game.RunUntil(() => Models.user.version > version + 1);
                Assert.Equal(push, Models.user.settings["pushMessages"]);
            });
        }
    }
}
