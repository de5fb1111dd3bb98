/*
 * Xunit tests that play the profile screens through a GameFixture shared by every class in the
 * "game" collection, so model state, open windows and queued feedback carry from one test to the
 * next. Most steps send text commands ("call Type.Method", "set Type.field value"), read a screen
 * back as text with Show, and wait on model changes with RunUntil. The helpers open the own
 * profile through the menu or another user's profile by ID, and Close clears the overlay and any
 * dialog so the next test starts from the game screen. Within a test, later asserts depend on
 * earlier steps, such as the coin balance after a purchase.
 */
using System.Collections.Generic;
using System.Linq;
using drataVio.models;
using drataVio.models.profiles;
using prefabs;
using prefabs.profile;
using scene;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    // J33-J36: the profile, the avatar, the bike, achievements and medals, as the player drives them; then the rules
    // they rest on. The stand-in's other player is Vito (1010), on map 5, boss of [WOLF] Wolves.
    [Collection("game")]
    public class ProfileTests
    {
        /// <summary>
        /// The other player's user ID; ShowProfileOf waits until the profile pages are bound to
        /// this ID.
        /// </summary>
        private const int VITO = 1010;

        /// <summary>
        /// One instance for the whole collection, so whatever a test changes through it is still
        /// there for the next test.
        /// </summary>
        private readonly GameFixture _game;

        public ProfileTests(GameFixture game)
        {
            _game = game;
            // xUnit makes a new class instance for each test, so this call runs before every test
            // of the class.
            _game.Named();
        }

        /// <summary>
        /// includeInactive is true, so the controller is found while its object is hidden; RunUntil
        /// checks activeInHierarchy for that reason.
        /// </summary>
        private static ProfilePagesController Pages => UiController.overlay.fullscreenWindow.GetComponentInChildren<ProfilePagesController>(true);

        /// <summary>
        /// Opens the profile the way a player does, through the menu page, then hides the menu
        /// window.
        /// </summary>
        private void ShowOwnProfile()
        {
            _game.Do("call ContentController.ShowWindow menu");
            _game.Do("call MenuPage.ShowProfilePage");
            Window.Hide(false);
        }

        /// <summary>
        /// DisplayProfile returns before the user is loaded, so the loop waits until the pages are
        /// active and show the asked user; the extra 0.2 seconds let the page's contents fill in
        /// before a test reads them.
        /// </summary>
        private void ShowProfileOf(int userID)
        {
            UserHelpers.DisplayProfile(userID);
            _game.RunUntil(() => Pages.gameObject.activeInHierarchy && Pages.user != null && Pages.user.userID == userID);
            _game.Run(0.2);
        }

        /// <summary>
        /// Hides both the overlay and any dialog, so a dialog left open cannot catch the next
        /// test's commands.
        /// </summary>
        private void Close()
        {
            UiController.overlay.HideFullscreen();
            Dialog.GetInstance().SlideOut();
        }

        [Fact]
        public void J33_ProfilesRenameMailFriendsTownAndGroup()
        {
            ShowOwnProfile();
            // A two-letter name must be refused with the minimum-length message, and that dialog
            // must be closed before the next save.
            _game.Do("call ProfilePageController.ShowNameEditor");
            _game.Do("set ProfilePageController.usernameInput Al");
            _game.Do("call ProfilePageController.SaveUsername");
            Assert.Contains(Models.i18n.Get("username.minLengthError"), _game.Show("Dialog"));
            _game.Do("call Dialog.OnOkClicked");
            // A valid name is applied only once the server answers, so the test waits on the model
            // and then checks the label.
            _game.Do("set ProfilePageController.usernameInput Rocco Profile");
            _game.Do("call ProfilePageController.SaveUsername");
            _game.RunUntil(() => Models.user.name == "Rocco Profile");
            Assert.Contains("usernameBox/usernameText: Rocco Profile", _game.Show("ProfilePagesController"));

            ShowProfileOf(VITO);
            var page = _game.Show("ProfilePagesController");
            Assert.Contains("usernameText: Vito", page);
            Assert.Contains("groupName: [WOLF] Wolves", page);
            Assert.Contains("addFriendText: Add friend", page);

            // While the request is pending, the same user is in friendList and the button reads
            // "Cancel request"; removing it takes the entry out again and hides that label.
            _game.Do("call ProfilePageController.AddFriend");
            _game.RunUntil(() => Models.user.friendList.Any(f => f.userID == VITO));
            Assert.Contains("removeFriendText: Cancel request", _game.Show("ProfilePagesController"));
            _game.Do("call ProfilePageController.RemoveFriend");
            _game.RunUntil(() => !Models.user.friendList.Any(f => f.userID == VITO));
            Assert.DoesNotContain("removeFriendText", _game.Show("ProfilePagesController"));

            _game.Do("call ProfilePageController.ShowSendMailBox");
            // An empty mail is refused with a dialog and nothing is sent.
            _game.Do("call ProfilePageController.SendMail");
            Assert.Contains(Models.i18n.Get("message.compose.noMessage"), _game.Show("Dialog"));
            _game.Do("call Dialog.OnOkClicked");
            // The mark is taken here, so ConsoleSince sees only the request from the send below,
            // and the box closes once it is sent.
            var mark = _game.Mark();
            _game.Do("set ProfilePageController.sendMailInput Nice bike!");
            _game.Do("call ProfilePageController.SendMail");
            _game.RunUntil(() => _game.ConsoleSince(mark).Contains("performing sendMessage"));
            Assert.False(Pages.profile.sendMailBox.activeSelf);

            // Both buildings are looked up before the visit, so their visible state can be
            // compared while visiting and after leaving.
            var town = GameController.instance.town;
            var church = town.transform.Find("Buildings/church/Built").gameObject;
            var gym = town.transform.Find("Buildings/gym/Built").gameObject;
            _game.Do("call ProfilePageController.ShowTown");
            Assert.Equal(VITO, town.GetOwner().userID);
            Assert.Contains("username: Vito", _game.Show("TownOwner"));
            Assert.Equal((true, false), (church.activeSelf, gym.activeSelf)); // the buildings Vito has built
            // Leaving gives the town back to the own user, and the church then follows the own
            // town's level.
            _game.Do("call TownController.ExitTown");
            Assert.Equal(Models.user.userID, town.GetOwner().userID);
            Assert.Equal(Models.town.buildings["church"].level > 0, church.activeSelf);
            _game.RunUntil(() => Pages.gameObject.activeInHierarchy && Pages.user.userID == VITO); // back to the profile the visit started from

            _game.Do("call ProfilePageController.SwitchToGroup");
            // The window switch and the group's contents can arrive in different frames, so both
            // are waited on together.
            _game.RunUntil(() => UiController.overlay.fullscreenWindow.activeTag == "group"
                && _game.Show("GroupPagesController").Contains("groupName: [WOLF] Wolves"));
            _game.Do("call SearchPage.HideResult"); // the group window opens on a shown result until it is closed
            Close();
        }

        [Fact]
        public void AnotherUsersProfileShownOverTheOwnStaysWhenTheOwnUserChanges()
        {
            // Checks that a profile of another user, opened over the own one, is not replaced when
            // a change event for the own user arrives.
            ShowProfileOf(VITO);
            var vito = Pages.user;
            ShowOwnProfile();
            Pages.ShowProfile(vito); // the window stays open
            ChangeEventSource<User>.MaybeFireChanged(null, Models.user); // the own user changes, as an answer brings it
            Assert.Contains("usernameBox/usernameText: Vito", _game.Show("ProfilePagesController"));
            Close();
        }

        [Fact]
        public void J34_AvatarItemsChosenBoughtAndSaved()
        {
            ShowOwnProfile();
            // Selected items only preview until Buy and save; the cart's total counts the shades
            // alone, because the second shirt is free.
            _game.Do("call ProfilePageController.ShowAvatar");
            var avatar = Pages.avatar;
            Item(7).OnClick(); // a second shirt: free
            Item(9).OnClick(); // shades for 15 coins
            Assert.Equal("9", avatar.previewImage.shades.sprite.name);
            Assert.Equal("7", avatar.previewImage.shirt.sprite.name);
            Assert.Contains("buyAndSaveButton/label: Buy and save for 15 coins", _game.Show("AvatarPageController"));

            _game.Do("call AvatarPageController.OnBuyAndSaveClicked");
            Assert.Contains("Buy this for 15 coins?", _game.Show("Dialog"));
            _game.Do("call Dialog.OnOkClicked");
            // Waits until item 9 is owned and worn (true), which happens only after the server
            // answers the purchase.
            _game.RunUntil(() => Models.user.avatarItems.TryGetValue(9, out var worn) && worn);
            Assert.Equal(85, Models.user.coin); // as the stand-in answers
            Assert.False(Models.user.avatarItems[2]); // the old shirt is kept, not worn
            Assert.False(avatar.buyAndSaveButton.gameObject.activeSelf);

            _game.Do("call AvatarPageController.ShowAvatarChange");
            // Moving right changes the preview avatar and gives it the matching shirt; moving left
            // again returns to the original before the change is confirmed.
            _game.Do("call AvatarChangeController.AvatarChangeRight");
            Assert.Equal(("4", "12"), (avatar.previewImage.avatar.sprite.name, avatar.previewImage.shirt.sprite.name)); // her shirt like his
            _game.Do("call AvatarChangeController.AvatarChangeLeft");
            _game.Do("call AvatarChangeController.OnAvatarChangeClicked");

            // An unsaved pick shows the reset button; resetting drops the pick and restores the
            // saved pants.
            Item(8).OnClick();
            Assert.True(avatar.resetButton.gameObject.activeSelf);
            _game.Do("call AvatarPageController.ResetItems");
            Assert.False(avatar.resetButton.gameObject.activeSelf);
            Assert.Equal("3", avatar.previewImage.pants.sprite.name);
            _game.Do("call AvatarPageController.BackToProfile");
            // Back on the profile, its image shows the saved shirt and shades.
            Assert.Equal(("7", "9"), (Pages.profile.image.shirt.sprite.name, Pages.profile.image.shades.sprite.name));
            Close();
        }

        [Fact]
        public void J35_BikeBuiltAndSavedThenShownInTheShowRoom()
        {
            ShowOwnProfile();
            _game.Do("call ProfilePageController.ShowBike");
            var builder = Pages.bikeBuilder;
            // The frame slot is chosen first, so NextItem moves through frames only.
            _game.Do("call BikeBuilderPageController.SelectSlot frame");
            _game.Do("call BikeBuilderPageController.NextItem");
            Assert.Equal("12", builder.preview.frame.sprite.name);
            // The preview shows sprite 15 and the title reads "Nothing".
            _game.Do("call BikeBuilderPageController.SelectItem 15"); // the tank decal's empty item
            Assert.Equal("15", builder.preview.decalTank.sprite.name);
            Assert.Contains("itemTitle: Nothing", _game.Show("BikeBuilderPageController"));

            _game.Do("call BikeBuilderPageController.OnBuyAndSaveClicked");
            Assert.Contains("Buy this for 40 coins?", _game.Show("Dialog"));
            _game.Do("call Dialog.OnOkClicked");
            // The saved bike is a dot-separated list with one number per slot: the frame is now 12
            // and the last field 0 after item 15 was chosen for it.
            _game.RunUntil(() => Models.user.bike == "12.2.3.4.5.6.7.8.9.10.0");
            Assert.Equal(60, Models.user.coin); // as the stand-in answers
            _game.Do("call BikeBuilderPageController.BackToProfile");
            Assert.Equal("12", Pages.profile.bike.frame.sprite.name);

            // Another user's bike opens in the show room, which shows it but does not edit it.
            ShowProfileOf(VITO);
            _game.Do("call ProfilePageController.ShowBike");
            var bike = Pages.showRoom.bike;
            Assert.True(Pages.showRoom.gameObject.activeInHierarchy);
            Assert.Equal(new[] { "12", "13", "14", "15" }, new[] { bike.frame, bike.wheels, bike.tank, bike.decalTank }.Select(i => i.sprite.name));
            Close();
        }

        [Fact]
        public void J36_AchievementsMarkedReadAndTheirEventFeedback()
        {
            // Opening the page marks the achievements read, so the unread count is waited on until
            // it reaches 0.
            _game.Do("call ContentController.ShowWindow menu");
            _game.Do("call MenuPage.ShowAchievementPage");
            Window.Hide(false);
            _game.RunUntil(() => Models.user.numUnreadAchievements == 0);
            var page = _game.Show("AchievementsPageController");
            foreach (var title in new[] { "Headquarters", "Duellist", "Liberator", "Friendly", "Pen pal" })
            {
                Assert.Contains("_textTitle: " + title, page);
            }
            Assert.DoesNotContain("_textTitle: #", page); // the group's achievement is not a user's
            // The three counters read as totals: achievements out of 5, stages out of 12 and score
            // out of 100.
            Assert.Contains(" / 5", Pages.achievements.progressAcvText.text);
            Assert.EndsWith(" / 12", Pages.achievements.progressStagesText.text);
            Assert.EndsWith(" / 100", Pages.achievements.progressScoreText.text);
            _game.Do("call AchievementsPageController.BackToProfile");
            _game.Do("call ProfilePageController.ShowMedals");
            Assert.True(Pages.medals.gameObject.activeInHierarchy);
            Close();
            // The same list also opens in its own window, labelled with the count.
            _game.Do("call ContentController.ShowWindow achievements");
            Assert.Contains("label: Achievements: ", _game.Show("AchievementsPage"));
            Assert.Contains("_textTitle: Pen pal", _game.Show("AchievementsPage"));
            Window.Hide(false);

            // Earlier steps or tests may leave feedback queued; it is tapped away first, at most
            // 20 times, so the search below sees only new messages.
            for (var i = 0; i < 20 && UiController.overlay.feedback.panel.activeSelf; i++)
            {
                _game.Do("call FeedbackController.Next");
            }
            ShowProfileOf(VITO);
            _game.Do("call ProfilePageController.AddFriend"); // the server answers with an achievement reached
            // The reached achievement (ID 4) is in the model once the answer is handled.
            _game.RunUntil(() => Models.user.achievements.ContainsKey(4));
            Close();
            // Taps through other messages until the achievement shows; the bound of 20 makes a
            // missing message fail at the assert instead of looping forever.
            for (var i = 0; i < 20 && !_game.Show("FeedbackController").Contains("Achievement reached"); i++)
            {
                _game.Do("call FeedbackController.Next");
            }
            Assert.Contains("messageText: Achievement reached: Friendly (stage 1)", _game.Show("FeedbackController"));
            // Tapped away, so the next test does not find it on screen.
            _game.Do("call FeedbackController.Next");
        }

        [Fact]
        public void CartPricesNewItemsAsTheUserOwnsThem()
        {
            ShowOwnProfile();
            _game.Do("call ProfilePageController.ShowAvatar");
            Item(8).OnClick();  // pants: 30
            Assert.Equal("8", Item(8).icon.sprite.name);
            Item(10).OnClick(); // hair: free while the user has at most two
            Item(11).OnClick(); // vest: 500
            var page = _game.Show("AvatarPageController");
            Assert.Contains("cartItem(Clone)/coinValue: 30", page);
            Assert.Contains("cartItem(Clone)/coinValue: 500", page);
            // 30 for the pants plus 500 for the vest gives 530; the hair adds nothing.
            Assert.Contains("buyAndSaveButton/label: Buy and save for 530 coins", page);

            // Removing the 500 row leaves 30, so the total is summed again from the cart rows that
            // remain.
            Pages.avatar.cartItemList.GetComponentsInChildren<CartItemController>().First(c => c.coinValue.text == "500").OnRemove();
            Assert.Contains("buyAndSaveButton/label: Buy and save for 30 coins", _game.Show("AvatarPageController"));

            // Clears the unsaved picks, so they do not carry over into the next test.
            _game.Do("call AvatarPageController.ResetItems");

            // three shirts owned: a fourth costs its price; an owned one nothing
            var owned = Models.user.avatarItems;
            // The shared user's items are replaced only inside try, and finally puts them back
            // even if the assert fails.
            try
            {
                // A key with false still counts as owned: item 12 is not worn but costs 0, while
                // item 7, not in the dictionary, costs its 20.
                Models.user.avatarItems = new Dictionary<int, bool> { [1] = true, [2] = true, [3] = true, [5] = false, [12] = false };
                Assert.Equal((20, 0), (Models.con.avatarItems[7].GetUserPrice(), Models.con.avatarItems[12].GetUserPrice()));
            }
            finally
            {
                Models.user.avatarItems = owned;
            }
            Close();
        }

        [Fact]
        public void MedalsShowTheMapsDone()
        {
            // 5 out of 29 medals, and the latest three in the order 4, 3, 2.
            ShowProfileOf(VITO); // on map 5: medals 0-4, the profile shows the latest three
            Assert.Contains("medalTitle: New medals (5 / 29)", _game.Show("ProfilePagesController"));
            Assert.Equal(new[] { "4", "3", "2" },
                Pages.profile.medalContainer.GetComponentsInChildren<ProfileMedal>().Select(m => m.image.sprite.name));
            Close();

            ShowOwnProfile(); // on map n: medals 0 to n-1, on the medals page too
            // iteration n gives the medals 0 to n-1; with n = 5 that is 0-4, and the profile shows
            // 4, 3, 2.
            var done = Enumerable.Range(0, Models.user.iteration).ToArray();
            Assert.Equal(done.Reverse().Take(3).Select(m => m.ToString()),
                Pages.profile.medalContainer.GetComponentsInChildren<ProfileMedal>().Select(m => m.image.sprite.name));
            _game.Do("call ProfilePageController.ShowMedals");
            var medals = Pages.medals.medalsContainer.GetComponentsInChildren<Medal>();
            Assert.Equal(29, medals.Length);
            // Medals that are done are fully opaque (alpha 1); all others are drawn dimmer, and
            // all 29 are listed.
            Assert.Equal(done, medals.Where(m => m.GetComponent<CanvasGroup>().alpha == 1f).Select(m => m.medalID));
            Assert.Equal("Old Town", medals.First(m => m.medalID == 1).title.text);
            Close();
        }

        [Fact]
        public void AchievementsShowTheirStage()
        {
            _game.Do("call ContentController.ShowWindow menu");
            _game.Do("call MenuPage.ShowAchievementPage");
            Window.Hide(false);
            var entities = Pages.achievements.GetComponentsInChildren<AchievementEntity>();

            // all stages done: the last stage, full
            var done = entities.Single(e => e._textTitle.text == "Headquarters");
            Assert.Equal("Upgrade your headquarters to level 10.", done._textDescription.text);
            // With every stage done, the text shows only the final target and the bar is full.
            Assert.Equal(("10", 100f), (done._textProgress.text, done._progress.value));
            Assert.Equal(("20", "30 points"), (done._textRewardVal.text, done._textRewardScore.text));

            // a stage reached, the next under way: progress counted from the stage reached
            var going = entities.Single(e => e._textTitle.text == "Duellist");
            Assert.Equal("Win 1 duel.", going._textDescription.text);
            Assert.Equal("4 / 10", going._textProgress.text);
            // Progress counts from the stage reached: with stage 1 at 1 and the next at 10, 4 done
            // gives (4 − 1) / (10 − 1) = 1/3, about 33.333, checked to three places.
            Assert.Equal(100f / 3, going._progress.value, 3);

            // under way, no stage yet
            var started = entities.Single(e => e._textTitle.text == "Liberator");
            Assert.Equal(("Liberate 5 sectors.", "2 / 5"), (started._textDescription.text, started._textProgress.text));
            // No stage reached means no date is shown.
            Assert.Empty(started._textDate.text);

            // not begun: the first stage, nothing done, its reward
            var locked = entities.Single(e => e._textTitle.text == "Pen pal");
            Assert.Equal(("Send 10 messages.", "0 / 10", 0f), (locked._textDescription.text, locked._textProgress.text, locked._progress.value));
            Assert.Equal("3", locked._textRewardVal.text);

            // a hidden row object past the achievements' rows, as a recycling list keeps one when there are few
            var scroller = Pages.achievements.acvScroller;
            // The spare row is named "3" and kept inactive; Refresh must not let it take the first
            // row's data, and Object.Destroy removes it only at the end of the frame.
            var spare = Object.Instantiate(scroller.transform.GetChild(0).gameObject, scroller.transform);
            spare.name = "3";
            spare.SetActive(false);
            scroller.Refresh();
            Object.Destroy(spare);
            Assert.Equal("Headquarters", scroller.transform.GetChild(0).GetComponent<AchievementRowEntity>().left._textTitle.text);

            // the profile shows the latest achievements with a stage reached, newest first
            _game.Do("call AchievementsPageController.BackToProfile");
            // Each icon's sprite is named by its achievement ID. ID 4 is filtered out because J36
            // may or may not have run first on the shared fixture, so the result does not depend
            // on test order.
            var latest = Pages.profile.acvContainer.GetComponentsInChildren<ProfileAchievement>().Select(a => a.GetComponent<Image>().sprite.name);
            Assert.Equal(new[] { "1", "2" }, latest.Where(id => id != "4")); // 4: the friend's one, once reached
            Close();
        }

        /// <summary>
        /// Single throws unless exactly one item controller with this ID exists, so the avatar page
        /// must be open.
        /// </summary>
        private static AvatarItemController Item(int id)
        {
            return Object.FindObjectsOfType<AvatarItemController>().Single(i => i.item.id == id);
        }
    }
}
