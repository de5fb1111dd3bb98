/*
 * Drives the friend list, the player search and the invitation popup through the shared game
 * fixture's commands, then checks the Unity objects and the user model those commands changed.
 * Each test hides any open window first so it starts from the bare screen. Pages are opened by
 * window tag, and frames run with RunUntil wherever a server answer must arrive before the page
 * updates. The assertions rest on the fixed friends and search data the local server holds,
 * including the order in which search results come back.
 */
using System.Linq;
using drataVio.models;
using prefabs;
using UnityEngine;
using Xunit;

namespace Tests
{
    // J32: the friend list, the player search with its friend requests, and the invitation, as the player drives them.
    [Collection("game")]
    public class FriendsTests
    {
        /// <summary>
        /// Shared by every class in the "game" collection, so model state and open windows carry
        /// over from one test to the next.
        /// </summary>
        private readonly GameFixture _game;

        public FriendsTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Looks a row up by its shown name among all live FriendlistItem objects. Returns null
        /// when none matches and throws when two rows show the same name.
        /// </summary>
        private static FriendlistItem Friend(string name)
        {
            return Object.FindObjectsOfType<FriendlistItem>().SingleOrDefault(f => f._textName.text == name);
        }

        /// <summary>
        /// Reopens the search page, types the term and starts the search, then runs frames until
        /// the loading hint is gone, which is when the server's answer has been applied. The
        /// entries returned are those alive at that moment.
        /// </summary>
        private PlayerSearchResultEntry[] Search(string term)
        {
            Window.Hide(false);
            _game.Do("call ContentController.ShowWindow friends.playerSearch");
            _game.Do("set PlayerSearchPage.searchTerm " + term);
            _game.Do("call PlayerSearchPage.StartSearch");
            _game.RunUntil(() => !Object.FindObjectOfType<PlayerSearchPage>().loadingHint.activeSelf);
            return Object.FindObjectsOfType<PlayerSearchResultEntry>();
        }

        /// <summary>
        /// Pairs the add and remove buttons' visibility so a row compares as one array:
        /// {true,false} means the player may ask, {false,true} follows an accepted or sent request,
        /// and {true,true} is an incoming request.
        /// </summary>
        private static bool[] Buttons(PlayerSearchResultEntry entry)
        {
            return new[] { entry.addFriend.gameObject.activeSelf, entry.removeFriend.gameObject.activeSelf };
        }

        [Fact]
        public void FriendsShowOnlineAndSearchFindsPlayersToAsk()
        {
            Window.Hide(false);
            _game.Do("call ContentController.ShowWindow friends.friendlist");
            Assert.Equal(Color.green, Friend("Vasco")._imgOnline.color);
            Assert.Equal(Color.black, Friend("Mira")._imgOnline.color);
            var row = Object.FindObjectOfType<FriendlistRowEntity>();
            Assert.True(row.addFriendButton.activeSelf);
            // the first row scrolled on to the second of six friends, as the list recycles it
            row.SetData(Models.user.friendList.Concat(Models.user.friendList).ToList(), 4, 6);
            Assert.False(row.addFriendButton.activeSelf);

            // Output is read from this mark on, so the OpenURL lines checked below come only from
            // the two invitation calls.
            var mark = _game.Mark();
            _game.Do("call FriendlistPage.ShowInvitationPopup");
            _game.Do("call InvitationPopup.SendMailInvitation");
            Assert.Contains("Application.OpenURL: mailto:?subject=Join%20me%20in%20Mercenary%20Wars&body=", _game.ConsoleSince(mark));
            Assert.Contains("https%3a%2f%2fapps.example%2fmercenary-wars", _game.ConsoleSince(mark));

            Assert.Empty(Search("Nobody"));
            Assert.True(Object.FindObjectOfType<PlayerSearchPage>().noData.activeSelf);
            var found = Search("a");
            Assert.Equal(new[] { "Vasco", "Mira", "Tarek", "Ines" }, found.Select(e => e.userName.text));
            Assert.Equal("[WOLF] Wolves", found[0].groupInfo.text);
            Assert.Equal(new[] { true, false }, Buttons(found[3]));

            // "#3" addresses the fourth result, the same entry as found[3]. The button swap is
            // waited on because it follows the server's answer.
            _game.Do("call PlayerSearchResultEntry#3.AddFriend");
            _game.RunUntil(() => found[3].removeFriend.gameObject.activeSelf);
            Assert.Equal(new[] { false, true }, Buttons(found[3]));
            Assert.Equal("confirmed", Models.user.friendList.Single(f => f.name == "Ines").status);
            Window.Hide(false);
        }

        [Fact]
        public void FriendRequestIsPendingUntilAccepted()
        {
            Window.Hide(false);
            _game.Do("call ContentController.ShowWindow friends.friendlist");
            Assert.True(Friend("Tarek")._pendingLayer.activeSelf);
            Assert.False(Friend("Vasco")._pendingLayer.activeSelf);
            Assert.Equal(1, Models.user.GetOpenFriendRequests());

            // Index 2 relies on the search answer keeping its fixed order. The row with a pending
            // request offers both buttons.
            var tarek = Search("Tarek")[2];
            Assert.Equal(new[] { true, true }, Buttons(tarek)); // accept or reject
            _game.Do("call PlayerSearchResultEntry#2.AddFriend");
            _game.RunUntil(() => !tarek.addFriend.gameObject.activeSelf);
            Assert.Equal(new[] { false, true }, Buttons(tarek));
            Assert.Equal(0, Models.user.GetOpenFriendRequests());

            Window.Hide(false);
            _game.Do("call ContentController.ShowWindow friends.friendlist");
            Assert.False(Friend("Tarek")._pendingLayer.activeSelf);
            Window.Hide(false);
        }
    }
}
