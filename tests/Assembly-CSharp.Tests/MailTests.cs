/*
 * Tests that drive the mail screens the way a player would, through the shared GameFixture. They
 * send "call" and "set" commands with _game.Do, wait on scene objects with RunUntil, and then
 * compare the text, colour and visibility of the UI elements. The tests share one running game, so
 * each opens its windows from a hidden state and hides them again at the end. Two of the tests get
 * the four thread items through OpenThreads and pick threads by their index in that array.
 */
using System.Linq;
using drataVio.core.actions;
using drataVio.models;
using prefabs;
using prefabs.profile;
using UnityEngine;
using Xunit;

namespace Tests
{
    // J30: the threads of the user's mail, a thread read and answered, and messages sent, as the player drives them.
    [Collection("game")]
    public class MailTests
    {
        /// <summary>
        /// The fixture shared by every test class in the "game" collection, so scene and model
        /// state carry over from one test to the next.
        /// </summary>
        private readonly GameFixture _game;

        public MailTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Opens the user's threads and waits until exactly four ThreadItem objects exist; the
        /// callers index into the returned array, so their assertions depend on the order
        /// FindObjectsOfType returns.
        /// </summary>
        private ThreadItem[] OpenThreads()
        {
            // Hiding first keeps a window left open elsewhere from being counted or from blocking
            // ShowWindow.
            Window.Hide(false);
            _game.Do("call ContentController.ShowWindow messages.user");
            _game.RunUntil(() => Object.FindObjectsOfType<ThreadItem>().Length == 4);
            return Object.FindObjectsOfType<ThreadItem>();
        }

        /// <summary>
        /// Reads the post texts of the open thread page in child order; FindObjectOfType yields
        /// null when no page is open, so call this only after the page has appeared.
        /// </summary>
        private static string[] Posts()
        {
            return Object.FindObjectOfType<ViewThreadPage>().postList.GetComponentsInChildren<ThreadPost>().Select(p => p.message.text).ToArray();
        }

        [Fact]
        public void ThreadIsReadAnsweredAndClosed()
        {
            var threads = OpenThreads();
            Assert.Equal(new[] { "Vasco", "Mira", "<i>Game team</i>", "Tarek" }, threads.Select(t => t.writerName.text));
            // The fourth thread lists two names and counts the one participant left over, hence
            // "and 1 others".
            Assert.Equal(" and 1 others", threads[3].participantCount.text);
            Assert.Equal("<b>Tarek</b>, Mira", threads[3].participantList.text);
            // the item scrolled on to a thread of one, as the list recycles it
            GetThreads.Result got = null;
            // GetThreads answers through its callback; RunUntil keeps the game running until the
            // result has been stored in got.
            new GetThreads("user").Run((GetThreads.Result r) => got = r);
            _game.RunUntil(() => got != null);
            // Re-initialising an item that already shows several participants with a one-person
            // thread must clear the old participant list, not leave it in place.
            threads[3].Init(got.threads[0], "user");
            Assert.Empty(threads[3].participantList.text);

            _game.Do("call ThreadItem#1.ShowThread");
            _game.RunUntil(() => Object.FindObjectOfType<ViewThreadPage>() != null);
            // The three existing posts come in thread order, oldest first.
            Assert.Equal(new[] { "Can you send me some troops?", "Sent ten troopers.", "Thanks for the help!" }, Posts());

            // With an empty reply input SendReply posts nothing, so the count can be checked at
            // once without waiting.
            _game.Do("call ViewThreadPage.SendReply");
            Assert.Equal(3, Posts().Length);
            _game.Do("set ViewThreadPage.replyInput Ten more on the way.");
            _game.Do("call ViewThreadPage.SendReply");
            // The reply arrives only after a round trip, so wait for the fourth post; the new one
            // is appended last.
            _game.RunUntil(() => Posts().Length == 4);
            Assert.Equal("Ten more on the way.", Posts()[3]);

            // Closing the thread brings the list of four back and destroys the thread page; the
            // final Hide leaves no window for the next test.
            _game.Do("call ViewThreadsPage.CloseThreadViewPage");
            _game.RunUntil(() => Object.FindObjectsOfType<ThreadItem>().Length == 4);
            Assert.Null(Object.FindObjectOfType<ViewThreadPage>());
            Window.Hide(false);
        }

        [Fact]
        public void MessageIsSentToChosenRecipientsOrToAPlayerFound()
        {
            Window.Hide(false);
            _game.Do("call ContentController.ShowWindow messages.composeMessage");
            // Send with no recipient is refused by a dialog; CloseDialog returns its text and
            // closes it.
            _game.Do("call ComposeMessagePage.Send");
            Assert.Equal("Please choose a recipient.", GameFixture.CloseDialog());

            _game.Do("set ComposeMessagePage.searchInput Va");
            _game.Do("call ComposeMessagePage.StartGetSuggestions");
            var page = Object.FindObjectOfType<ComposeMessagePage>();
            // Suggestions load asynchronously; the choice container becomes active once they are
            // shown.
            _game.RunUntil(() => page.choiceContainer.activeSelf);
            var choices = page.choiceContainer.GetComponentsInChildren<RecipientItem>();
            Assert.Equal(new[] { "Vasco", "Mira", "[WOLF] Wolves" }, choices.Select(c => c.recipientName.text));
            // Selecting Vasco, searching again and selecting the third suggestion builds the
            // recipient list in selection order; Mira, never selected, stays out of it.
            choices[0].Select();
            _game.Do("call ComposeMessagePage.StartGetSuggestions");
            _game.RunUntil(() => page.choiceContainer.activeSelf);
            page.choiceContainer.GetComponentsInChildren<RecipientItem>()[2].Select();
            Assert.Equal(new[] { "Vasco", "[WOLF] Wolves" }, page.recipientsList.GetComponentsInChildren<RecipientItem>().Select(r => r.recipientName.text));
            // Recipients alone do not enable the submit button; a message is also needed.
            Assert.False(page.submitButton.interactable);

            _game.Do("call ComposeMessagePage.Send");
            Assert.Equal("Please write a message.", GameFixture.CloseDialog());
            _game.Do("set ComposeMessagePage.message Meet at the harbor tonight.");
            Assert.True(page.submitButton.interactable);
            // Mark records the console position so that ConsoleSince sees only the output of this
            // send.
            var mark = _game.Mark();
            _game.Do("call ComposeMessagePage.Send");
            // A successful send switches to the threads page, which is what the wait detects.
            _game.RunUntil(() => Object.FindObjectOfType<ViewThreadsPage>() != null);
            Assert.Contains("performing sendMessage", _game.ConsoleSince(mark));

            // to one player, from a search result and from the player's profile
            Window.Hide(false);
            _game.Do("call ContentController.ShowWindow friends.playerSearch");
            _game.Do("set PlayerSearchPage.searchTerm Mira");
            _game.Do("call PlayerSearchPage.StartSearch");
            // The search for "Mira" yields four entries, and the second of them is the player
            // checked here.
            _game.RunUntil(() => Object.FindObjectsOfType<PlayerSearchResultEntry>().Length == 4);
            var entry = Object.FindObjectsOfType<PlayerSearchResultEntry>()[1];
            Assert.Equal("Mira", entry.userName.text);

            mark = _game.Mark();
            _game.Do("call PlayerSearchResultEntry#1.StartSendMessage");
            // SendMessage with an empty message closes the box and sends nothing, which the single
            // match counted below confirms.
            _game.Do("call PlayerSearchResultEntry#1.SendMessage");
            Assert.False(entry.sendMessageContainer.activeSelf);
            _game.Do("call PlayerSearchResultEntry#1.StartSendMessage");
            _game.Do("set PlayerSearchResultEntry#1.message Want to team up?");
            _game.Do("call PlayerSearchResultEntry#1.SendMessage");
            // With text, the container closes only after the send, so wait for it.
            _game.RunUntil(() => !entry.sendMessageContainer.activeSelf);
            // Exactly one send request since the mark: the earlier empty attempt made none.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(_game.ConsoleSince(mark), "performing sendMessage"));

            // Clicking the entry's logo opens that player's profile.
            entry.logo.OnClick();
            _game.RunUntil(() => Object.FindObjectOfType<ProfilePageController>() != null);
            var profile = Object.FindObjectOfType<ProfilePageController>();
            Assert.Equal("Mira", profile.usernameText.text);
            _game.Do("call ProfilePageController.ShowSendMailBox");
            // An empty profile message is refused with the same dialog as the compose page.
            _game.Do("call ProfilePageController.SendMail");
            Assert.Equal("Please write a message.", GameFixture.CloseDialog());
            _game.Do("set ProfilePageController.sendMailInput Good game yesterday!");
            mark = _game.Mark();
            _game.Do("call ProfilePageController.SendMail");
            // The mail box hides once the message has gone out.
            _game.RunUntil(() => !profile.sendMailBox.activeSelf);
            Assert.Contains("performing sendMessage", _game.ConsoleSince(mark));
            // Closes the overlay's fullscreen view as well as the windows, so the next test starts
            // without it.
            scene.ui.UiController.overlay.HideFullscreen();
            Window.Hide(false);
        }

        [Fact]
        public void ThreadStatusShowsAndFollowsReadingAndIgnoring()
        {
            var threads = OpenThreads();
            var unread = threads[0];
            // Unread and read threads show their writer names in different colours; casting
            // Color32 to Color makes the comparison use float components.
            Assert.Equal((Color)new Color32(90, 177, 122, 255), unread.writerName.color);
            Assert.Equal((Color)new Color32(171, 171, 171, 255), threads[1].writerName.color);
            var ignored = threads[3];
            // An ignored thread is dimmed to 0.35 alpha and offers only the unignore button.
            Assert.Equal(0.35f, ignored.ignoredIndicator.alpha);
            Assert.True(ignored.unignoreThread.gameObject.activeSelf);
            Assert.False(ignored.ignoreThread.gameObject.activeSelf);
            var admin = threads[2];
            // The game team's thread offers neither ignore nor unignore.
            Assert.False(admin.ignoreThread.gameObject.activeSelf || admin.unignoreThread.gameObject.activeSelf);

            // reading the unread thread: the server counts it read, the user's count comes with the next answer that has models
            _game.Do("call ThreadItem#0.ShowThread");
            _game.RunUntil(() => Object.FindObjectOfType<ViewThreadPage>() != null);
            // A player's thread shows the reply field.
            Assert.True(Object.FindObjectOfType<ViewThreadPage>().replyField.activeSelf);
            _game.Do("call ThreadItem#0.Ignore");
            // Ignoring completes after a round trip, so wait for the unignore button to appear.
            _game.RunUntil(() => unread.unignoreThread.gameObject.activeSelf);
            Assert.False(unread.ignoreThread.gameObject.activeSelf);
            Assert.Equal(0.35f, unread.ignoredIndicator.alpha);
            Assert.Equal(0, Models.user.numUnreadMessages);

            _game.Do("call ThreadItem#0.Unignore");
            // Unignoring restores the ignore button and full alpha.
            _game.RunUntil(() => unread.ignoreThread.gameObject.activeSelf);
            Assert.Equal(1f, unread.ignoredIndicator.alpha);

            // the game team's threads take no reply; the group's mail is a tab only for a group member who may write it
            _game.Do("call ThreadItem#2.ShowThread");
            _game.RunUntil(() => Posts().SequenceEqual(new[] { "Welcome to Mercenary Wars!" }));
            Assert.False(Object.FindObjectOfType<ViewThreadPage>().replyField.activeSelf);
            // FindObjectsOfTypeAll also finds inactive pages; Single requires exactly one page of
            // type "group", and it is not enabled for this user.
            Assert.False(Resources.FindObjectsOfTypeAll<ViewThreadsPage>().Single(p => p.type == "group").IsEnabled());
            Window.Hide(false);
        }
    }
}
