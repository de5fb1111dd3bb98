/*
 * Drives the chat overlay and the two chat settings against the session's server. The constructor
 * runs before each test. It leaves the user without a group and turns both chat settings on, so
 * every test starts on the global channel. Received subscribes to pushed chat messages, sends one
 * message and waits for the send's answer plus a short extra run. It then unsubscribes and returns
 * what came in, each message as "type: text".
 */
using System.Collections.Generic;
using drataVio.core.actions;
using drataVio.core.serverEvent;
using drataVio.models.types;
using scene;
using scene.ui;
using Xunit;

namespace Tests
{
    // J31: the chat overlay over the global and group channels, as the player drives it, and the chat settings.
    [Collection("game")]
    public class ChatTests
    {
        private readonly GameFixture _game;

        public ChatTests(GameFixture game)
        {
            _game = game;
            // A group left by another test would add a group channel; leaving it and waiting until
            // the model shows no group keeps the group checks valid.
            if (drataVio.models.Models.user.hasGroup)
            {
                new LeaveGroup().Run(); // another test's group: these tests start without one
                game.RunUntil(() => !drataVio.models.Models.user.hasGroup);
            }
            // Both settings are switched on only when off, so SetValue is not called for a setting
            // that is already on.
            foreach (Settings setting in new[] { Settings.CHAT_OVERLAY, Settings.CHAT_GLOBAL })
            {
                if (!setting.IsEnabled())
                {
                    setting.SetValue(true);
                }
            }
        }

        private static ChatOverlay OpenChat()
        {
            ChatOverlay chat = GameController.instance.chatOverlay;
            // ToggleChat flips the overlay, so it is called only when the overlay is closed;
            // ShowGlobal then selects the global channel.
            if (!chat.IsOpen())
            {
                chat.ToggleChat();
            }
            chat.ShowGlobal();
            return chat;
        }

        // the chat messages the server pushes to this player while one is sent to that channel
        private List<string> Received(string channel, string message)
        {
            var received = new List<string>();
            ChatMessageEvent.OnChatMessageEventDelegate onMessage = e => received.Add(e.message.chatType + ": " + e.message.message);
            ChatMessageEvent.On += onMessage;
            var answered = false;
            new SendChatMessage(channel, message).Run(r => answered = true);
            _game.RunUntil(() => answered);
            // A push can arrive after the send's answer, so the game runs a little longer before
            // the handler is removed.
            _game.Run(0.2);
            ChatMessageEvent.On -= onMessage;
            return received;
        }

        [Fact]
        public void ChatSendsReportsAndClosesForTheBattleScreens()
        {
            var chat = OpenChat();
            Assert.Equal("Global chat", chat.channelTitle.text);

            var mark = _game.Mark();
            // Input made only of spaces is not sent: no sendChatMessage request appears.
            _game.Do("set ChatOverlay.input    ");
            _game.Do("call ChatOverlay.OnSendClicked");
            Assert.DoesNotContain("performing sendChatMessage", _game.ConsoleSince(mark));

            _game.Do("set ChatOverlay.input Hello everyone!");
            _game.Do("call ChatOverlay.OnSendClicked");
            _game.RunUntil(() => chat.messages.text.EndsWith(": Hello everyone!"));
            // A message that was sent clears the input.
            Assert.Equal("", chat.input.text);

            // Index of the last line of the messages text, which ReportMessage takes as the
            // message to report.
            var last = chat.messages.text.Split('\n').Length - 1;
            _game.Do("call ChatOverlay.ReportMessage " + last);
            Assert.Equal("Report this message to the game team?", Dialog.GetInstance().text.text);
            mark = _game.Mark();
            _game.Do("call Dialog.OnOkClicked");
            _game.RunUntil(() => _game.ConsoleSince(mark).Contains("performing reportGlobalChatMessage"));

            // The START view of the head-up display closes the chat, and MAIN brings it back open.
            UiController.headUpDisplay.Show(HeadUpDisplayController.View.START);
            Assert.False(chat.IsOpen());
            UiController.headUpDisplay.Show(HeadUpDisplayController.View.MAIN);
            Assert.True(chat.IsOpen());
            _game.Do("call ChatOverlay.ToggleChat");
            Assert.False(chat.IsOpen());
        }

        [Fact]
        public void MessageLandsInTheChannelOfItsType()
        {
            var chat = OpenChat();
            // A group message is pushed with type group but stays out of the global channel's
            // text.
            var received = Received("group", "Wolves, gather!");
            Assert.Equal(new[] { "group: Wolves, gather!" }, received);
            Assert.DoesNotContain("Wolves, gather!", chat.messages.text);

            // without a group there is no group channel to show
            _game.Do("call ChatOverlay.ShowGroup");
            Assert.Equal("Global chat", chat.channelTitle.text);
            Assert.False(chat.groupButton.gameObject.activeSelf);
            chat.ToggleChat();
        }

        [Fact]
        public void ChatSettingsTakeEffect()
        {
            var chat = OpenChat();
            // With global chat off and no group there is no channel: the overlay shows a hint,
            // hides the global button, disables sending and receives nothing.
            Settings.CHAT_GLOBAL.SetValue(false);
            _game.Run(0.3);
            Assert.Equal("No chat channel: switch on the global chat or join a group.", chat.messages.text);
            Assert.False(chat.globalButton.gameObject.activeSelf);
            Assert.False(chat.sendButton.interactable);
            Assert.Empty(Received("global", "Anyone there?"));

            Settings.CHAT_GLOBAL.SetValue(true);
            _game.Run(0.3);
            Assert.Equal("Global chat", chat.channelTitle.text);
            Assert.Equal(new[] { "global: Back again" }, Received("global", "Back again"));

            // Switching the overlay setting off deactivates the overlay object; switching it back
            // on keeps the earlier messages.
            Settings.CHAT_OVERLAY.SetValue(false);
            Assert.False(chat.gameObject.activeSelf);
            Settings.CHAT_OVERLAY.SetValue(true);
            Assert.True(chat.gameObject.activeSelf);
            Assert.EndsWith(": Back again", chat.messages.text);
            chat.ToggleChat();
        }
    }
}
