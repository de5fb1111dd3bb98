/*
 * Xunit tests for rankings, the hall of fame, quests, news, the Christmas event, the rank bar, the
 * money overview and support, run on the fixture shared by the "game" collection. Most tests open
 * a window through a command, read it back as text and then hide it, so the next test finds the
 * game screen. A few build or feed a component directly (QuestEntity, NewsPage.UpdateData, the
 * user's rank points) to check how data turns into text, and restore any shared value they change.
 * FeedbackShows handles messages that earlier tests left queued.
 */
using System;
using System.Linq;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using prefabs;
using scene;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // J37-J40, J42, J43: rankings, quests, news, the Christmas event, the money overview and support, as the player drives
    // them; then the rules they rest on (the news HTML turned into elements, the hall of fame's month list, quest progress).
    [Collection("game")]
    public class RankingsQuestsNewsTests
    {
        /// <summary>
        /// Shared with the other classes of the collection; no setup beyond storing it.
        /// </summary>
        private readonly GameFixture _game;

        public RankingsQuestsNewsTests(GameFixture game)
        {
            _game = game;
        }

        // Taps the feedback away until it shows the text (the shared game may have other feedback queued before it).
        private void FeedbackShows(string text)
        {
            // At most 20 taps, so a message that never comes fails at the assert instead of
            // looping forever.
            for (var i = 0; i < 20 && !_game.Show("FeedbackController").Contains(text); i++)
            {
                _game.Do("call FeedbackController.Next");
            }
            Assert.Contains(text, _game.Show("FeedbackController"));
        }

        [Fact]
        public void RankingsListPlayersAndGroupsAndTheLadderMarksTheRank()
        {
            _game.Do("call ContentController.ShowWindow rankings.battle");
            var page = _game.Show("RankingsPage");
            // Row 0 of the battle ranking, with the score formatted with a thousands separator,
            // and the own position in the pinned row.
            Assert.Contains("Content/0/_textTop: Rocco", page);
            Assert.Contains("Content/0/_textScore: 1,840", page);
            Assert.Contains("Content/0/_textBottom: [IRF] Iron Fists", page);
            Assert.Contains("_myRank/_textPosition: 2", page);

            // The mark comes first, so only the toggle's own getRanking request is checked; the
            // toggle also turns on the highlighter.
            var mark = _game.Mark();
            _game.Do("call RankingsPage.ToggleMyRange");
            Assert.True(UnityEngine.Object.FindObjectOfType<RankingsPage>().highlighter.activeSelf);
            Assert.Contains("performing getRanking", _game.ConsoleSince(mark));

            _game.Do("call ContentController.ShowWindow rankings.group");
            page = _game.Show("RankingsPage");
            Assert.Contains("Content/1/_textMiddle: Founder: Viper", page);
            // The own row reads "No group" because the user has no group.
            Assert.Contains("_myRank/_textTop: No group", page);

            _game.Do("call ContentController.ShowWindow ranks");
            var ranks = UnityEngine.Object.FindObjectsOfType<RankItem>();
            // One item for each configured rank.
            Assert.Equal(Models.con.ranks.Count, ranks.Length);
            Assert.Contains("rankName: Colonel", _game.Show("RanksPage"));
            // Points are shown from the current rank's threshold, rankPoints − ranks[rank − 1]:
            // 150 points over a threshold of 100 show "50 / ".
            Assert.Contains("rankPoints: " + (Models.user.rankPoints - Models.con.ranks[Models.user.rank - 1]) + " / ", _game.Show("RanksPage"));
            Window.Hide(false);
        }

        [Fact]
        public void HallOfFameListsTheMonthsAndShowsThePickedMonthsLeaders()
        {
            _game.Do("call ContentController.ShowWindow rankings.hof");
            var hof = UnityEngine.Object.FindObjectOfType<HofPage>();
            // Months are listed newest first, and the newest is selected when the page opens.
            Assert.Equal(new[] { "January 2025", "December 2024" }, hof._ddlMonth.options.Select(o => o.title));
            Assert.Equal(0, hof._ddlMonth.GetSelectedIndex());
            Assert.Equal(new[] { "Rocco", "Viper", "Duke" }, hof.leaders.Select(l => l.textTop.text));
            Assert.Equal(new[] { "300", "200", "100" }, hof.leaders.Select(l => l.textReward.text));

            // Picking the second month updates the title and the leaders; its third leader row is
            // hidden.
            _game.Do("call ListBox.SelectOption 1");
            Assert.Equal(1, hof._ddlMonth.GetSelectedIndex());
            Assert.Contains("_ddlMonth/titleText: December 2024", _game.Show("HofPage"));
            Assert.Equal("Viper", hof.leaders[0].textTop.text);
            Assert.False(hof.leaders[2].gameObject.activeSelf);

            _game.Do("call HofPage.ShowCurrentRanking");
            Assert.Contains("CurrentRanking/rankingScroller/Content/1/_textTop: Rocco", _game.Show("HofPage"));
            Window.Hide(false);
        }

        [Fact]
        public void QuestsShowTheirProgressAndAreMarkedRead()
        {
            _game.Do("call ContentController.ShowWindow quests");
            // Opening the page marks the quests read; the count is cleared only after the server
            // answers, hence the wait.
            _game.RunUntil(() => Models.user.numUnreadQuests == 0);
            var page = _game.Show("QuestsPage");
            Assert.Contains("_textTitle: Warlord (1)", page);
            Assert.Contains("_textDescription: Win 5 battles.", page);
            Assert.Contains("_progressText: 3 / 5", page);
            Assert.Contains("_textRewardVal: 50", page);
            // 3 of 5 done fills 60 on a bar with maximum 100.
            Assert.Equal(60f, UnityEngine.Object.FindObjectsOfType<QuestEntity>().Single(q => q._progressText.text == "3 / 5")._progress.value, 3);
            Window.Hide(false);

            // the quest done, and the Christmas star it brought
            FeedbackShows("Quest done: Daily patrol");
            FeedbackShows("Christmas stars</b>: you found a star. Your reward is ready!");
            _game.Do("call FeedbackController.Next");
        }

        [Fact]
        public void QuestProgressIsTheShareOfTheRequiredDone()
        {
            var entity = new GameObject("quest").AddComponent<QuestEntity>();
            // The component is made on its own, not from the page, so its bar's maximum has to be
            // set by hand.
            entity._progress.maxValue = 100; // as the page's rows have it
            entity.SetData(new User.UserQuest { questID = 1, level = 2, progress = 3, required = 4 });
            // 3 of 4 on a maximum of 100 gives 75, and the title carries the quest level in
            // brackets.
            Assert.Equal(75f, entity._progress.value, 3);
            Assert.Equal("3 / 4", entity._progressText.text);
            Assert.Equal("Warlord (2)", entity._textTitle.text);
            Assert.Equal("100", entity._textRewardVal.text);

            // Zero progress gives an empty bar, and this quest's title has no level suffix.
            entity.SetData(new User.UserQuest { questID = 2, level = 1, progress = 0, required = 3 });
            Assert.Equal(0f, entity._progress.value);
            Assert.Equal("Daily patrol", entity._textTitle.text);
            // Destroyed so later tests that search the scene for quest rows do not find it.
            UnityEngine.Object.Destroy(entity.gameObject);
        }

        [Fact]
        public void NewsShowTheirTextAndTheLinkedImageFromTheServer()
        {
            // Marked before opening, so the log holds both the news request and, later, the link
            // the image opens.
            var mark = _game.Mark();
            _game.Do("call ContentController.ShowWindow news");
            Assert.Contains("performing getNews", _game.ConsoleSince(mark));
            var page = _game.Show("NewsPage");
            Assert.Contains("_textHeadline: Welcome to Mercenary Wars", page);
            Assert.Contains("recruit your mercenaries and <b>liberate the map</b>.", page);
            Assert.DoesNotContain("textElement:", page); // the template is not shown, only its copies

            var image = UnityEngine.Object.FindObjectOfType<NewsImage>();
            // The image arrives from the server after the page is built, so the test waits for its
            // texture.
            _game.RunUntil(() => image.img.sprite != null && image.img.sprite.texture != null);
            Assert.Equal(240, image.img.sprite.texture.width);
            // The texture is 240 wide, but the layout gives it 200.
            Assert.Equal(200, image.GetComponent<LayoutElement>().preferredWidth); // as wide as the news asks, within the page
            image.GetComponent<Button>().onClick.Invoke();
            Assert.Contains("Application.OpenURL: http://www.game.example", _game.ConsoleSince(mark));
            Window.Hide(false);
        }

        [Fact]
        public void NewsHtmlBecomesTextAndImageElementsInOrder()
        {
            _game.Do("call ContentController.ShowWindow news");
            var page = UnityEngine.Object.FindObjectOfType<NewsPage>();
            page.UpdateData(new GetNews.News
            {
                title = "Patch",
                dt = DateTime.UtcNow,
                message = "<p>One <em>two</em></p><img src=\"" + Environment.GetEnvironmentVariable("GAME_SERVER_URL")
                    + "images/news.png\"><ul><li>first</li><li><span style=\"color: red; font-size: small;\">second</span></li></ul>"
            });
            _game.Run(0.2);
            // Only active children count, because the template stays inactive in the container.
            var elements = page.contentContainer.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
            Assert.Equal(3, elements.Count);
            // A paragraph is wrapped in newlines and <em> becomes <i>.
            Assert.Equal("\nOne <i>two</i>\n", elements[0].GetComponent<Text>().text);
            Assert.Single(elements[1].GetComponents<NewsImage>());
            Assert.Empty(elements[1].GetComponents<Button>()); // an image outside a link
            // List entries become "  - " lines; the colour becomes a color tag, and "small"
            // becomes size 25.
            Assert.Equal("\n  - first\n<color=red><size=25>  - second</color></size>\n", elements[2].GetComponent<Text>().text);

            // a background colour and a size in pixels, a style written tight, a list entry with inline formatting
            page.UpdateData(new GetNews.News
            {
                title = "Styles",
                dt = DateTime.UtcNow,
                message = "<p><span style=\"background-color: yellow; font-size: 12px\">one</span><span style=\"font-size:large;color:red\">two</span></p>"
                    + "<ol><li>three <em>four</em></li></ol>"
            });
            _game.Run(0.2);
            // "12px" keeps its number, the background colour is dropped, "large" becomes 35, a
            // style without spaces is still read, and an ordered list is numbered "1.".
            Assert.Equal("\n<size=12>one</size><color=red><size=35>two</color></size>\n  1. three <i>four</i>\n",
                page.contentContainer.GetComponentInChildren<Text>().text);
            Window.Hide(false);
        }

        [Fact]
        public void ChristmasRewardIsClaimedAndTheEventCountsAnew()
        {
            _game.Do("call ContentController.ShowWindow xmasEvent");
            _game.Do("call XmasEventPage.OnClaimRewardClick");
            // Claiming resets the stars, sets a new target of 10, and the rank points it gives
            // raise the rank to 2.
            Assert.Equal(0, Models.user.xmasEvent.stars);
            Assert.Equal(10, Models.user.xmasEvent.starsNeeded);
            Assert.Equal(2, Models.user.rank);
            Assert.Equal(25, UnityEngine.Object.FindObjectOfType<RankBar>().slider.value); // 150 points: a quarter from 100 to 300
            Assert.Contains("progressText: 0 / 10", _game.Show("XmasEventPage"));
            // After claiming, the button is disabled and the reward marker is off, while the event
            // container stays visible.
            Assert.False(UnityEngine.Object.FindObjectOfType<XmasEventPage>().claimReward.interactable);
            var events = UnityEngine.Object.FindObjectOfType<SpecialEventsController>();
            Assert.True(events.xmasContainer.activeSelf);
            Assert.False(events.xmasRewardIndicator.activeSelf);
            Window.Hide(false);

            // The reward message comes before the rank-up message, so they are looked for in that
            // order.
            FeedbackShows("Christmas reward: 150 rank points");
            FeedbackShows("You rose to the rank Private!");
            _game.Do("call FeedbackController.Next");
            _game.Do("call ContentController.ShowWindow ranks");
            // The ranks page shows the same 25 as the bar.
            Assert.Equal(25, UnityEngine.Object.FindObjectOfType<RanksPage>().progress.value);
            Window.Hide(false);
        }

        [Fact]
        public void TheRankBarIsFullAtTheTopRank()
        {
            // The points are saved and, in finally, set back; the change event fires both times,
            // so the bar follows the model.
            var points = Models.user.rankPoints;
            try
            {
                // The last threshold is the top rank; with no next rank, the bar must show full.
                Models.user.rankPoints = Models.con.ranks.Last();
                User.MaybeFireChanged(null, Models.user);
                Assert.Equal(100, UnityEngine.Object.FindObjectOfType<RankBar>().slider.value);
            }
            finally
            {
                Models.user.rankPoints = points;
                User.MaybeFireChanged(null, Models.user);
            }
        }

        [Fact]
        public void MoneyOverviewShowsProductionStorageAndEachMoneyBuilding()
        {
            _game.Do("call ContentController.ShowWindow money");
            var page = _game.Show("MoneyPage");
            // Storage uses N0 grouping in the page, while the resource bar shows the short form.
            var wares = Models.town.wares.money.ToString("N0") + " / " + Models.town.maxWares.money.ToString("N0");
            Assert.Contains("storageText: " + wares, page);
            Assert.Contains("productionText: 100 per hour", page);
            Assert.Contains("/buildingName: Bar", page);
            // The Bar building's own storage is shown as 20 out of 500.
            Assert.Contains("/storageText: 20 / 500", page);
            Assert.Contains("money: " + Models.town.wares.money.ShortNum(), _game.Show("ResourceBar"));
            Window.Hide(false);
        }

        [Fact]
        public void SupportTicketNeedsAMessageAndASubjectAndIsSentWithThem()
        {
            _game.Do("call ContentController.ShowWindow support");
            var support = UnityEngine.Object.FindObjectOfType<SupportPage>();
            // Option 0 prompts to choose; headings are bold and their subjects indented.
            Assert.Equal("<b>GAME</b>", support._categoryDropdown.options[1].text); // a heading, bold, after "Please choose"
            Assert.Equal("  Buildings", support._categoryDropdown.options[2].text);

            _game.Do("set SupportPage._inputMail rocco@example.com");
            // The mark comes before the first attempt, so the count below covers all three;
            // exactly one request shows that the two refused attempts sent nothing.
            var mark = _game.Mark();
            _game.Do("call SupportPage.SendTicket");
            Assert.Contains("text: Please enter a message.", _game.Show("Dialog"));
            _game.Do("call Dialog.OnOkClicked");

            _game.Do("set SupportPage._inputMessage My bar produces nothing");
            _game.Do("call SupportPage.SendTicket");
            Assert.Contains("text: Please choose a subject.", _game.Show("Dialog"));
            _game.Do("call Dialog.OnOkClicked");

            _game.Do("set SupportPage._categoryDropdown 2");
            // Picking a subject shows it in the caption in normal style.
            Assert.Equal(FontStyle.Normal, support._categoryDropdown.captionText.fontStyle);
            _game.Do("call SupportPage.SendTicket");
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(_game.ConsoleSince(mark), "performing requestSupport"));
            Assert.Contains("text: Your message has been sent.", _game.Show("Dialog"));
            // A successful send closes the support page and leaves only the confirmation dialog.
            Assert.Null(UnityEngine.Object.FindObjectOfType<SupportPage>());
            _game.Do("call Dialog.OnOkClicked");
        }
    }
}
