/*
 * Exercises the group pages, applications, member ranks and group wars through the shared fixture,
 * mixing player commands, direct button presses and direct server actions. Helpers cover the
 * common routes: opening the group fullscreen with a named user, founding a group, joining the
 * group with ID 2, which accepts at once, and closing every layer afterwards. Server-pushed events
 * are caught by delegates subscribed inside try and removed in finally. Since the model is shared,
 * tests leave or replace the user's group as needed instead of assuming none.
 */
using System;
using System.Linq;
using drataVio;
using drataVio.core;
using drataVio.core.actions;
using drataVio.core.serverEvent;
using drataVio.map;
using drataVio.models;
using prefabs;
using scene;
using scene.ui;
using UnityEngine.UI;
using Xunit;
using static Tests.GameFixture;
using Object = UnityEngine.Object;

namespace Tests
{
    // J25-J29: groups and group wars, driven as the player drives them against the server stand-in's group data:
    // three groups to find, the Grey Wolves (who take an applicant at once, at war with the Iron Saints), and a new
    // group whose applicants are Nadia and Viktor.
    [Collection("game")]
    public class GroupTests
    {
        /// <summary>
        /// The fixture shared with the other game classes, so group state left by one test is seen
        /// by the next.
        /// </summary>
        private readonly GameFixture _game;

        public GroupTests(GameFixture game)
        {
            _game = game;
        }

        // What the server does on its own, another member's doing or the war's end (tests/…/data/actions/groupNews.json).
        private sealed class GroupNews : AbstractUpdate<DefaultResult>
        {
            /// <summary>
            /// The news text selects what the groupNews action changes on the server. The tests
            /// send dismissed, deleted and warEnded, then wait on the events and model changes that
            /// follow.
            /// </summary>
            public GroupNews(string news) : base("groupNews")
            {
                AddField("news", news);
            }
        }

        private static void Press(Button button)
        {
            // Fires the button's click directly, with no pointer event data.
            button.OnPointerClick(null);
        }

        // The church's button: the group pages, the own group's when the user has one.
        private void OpenGroups()
        {
            // A user without a name would get the name screen over the group pages, so a name is
            // set first.
            _game.Named();
            _game.Do("call OverlayController.ShowFullscreen group");
        }

        private void Close()
        {
            // Closes in order, any dialog, then the fullscreen page, then the window, so the next
            // step starts on the bare game screen.
            Dialog.GetInstance().SlideOut();
            UiController.overlay.HideFullscreen();
            Window.Hide(false);
        }

        private void Leave()
        {
            // Leaves only when in a group, then waits until the model drops it, so callers can
            // apply or create afterwards.
            if (Models.user.hasGroup)
            {
                new LeaveGroup().Run();
                _game.RunUntil(() => !Models.user.hasGroup);
            }
        }

        private void Search(string term)
        {
            // An empty term, as SearchAll passes, lists every group.
            _game.Do("set SearchPage._searchTerm " + term);
            _game.Do("call SearchPage.Search");
        }

        private void SearchAll()
        {
            _game.Do("call GroupPagesController.ShowSearch");
            Search("");
        }

        private void ShowListed(string name)
        {
            // Waits for the entry, opens it, then waits until the card's name ends with it.
            // EndsWith is needed because the card puts the tag first, as in "[IRON] Iron Saints".
            _game.RunUntil(() => Object.FindObjectsOfType<GroupListEntry>().Any(e => e.groupName.text == name));
            Object.FindObjectsOfType<GroupListEntry>().First(e => e.groupName.text == name).ShowGroup();
            _game.RunUntil(() => Active<SearchResultGroup>() != null && Active<SearchResultGroup>().groupName.text.EndsWith(name));
        }

        private void Create(string name, string tag)
        {
            OpenGroups();
            _game.Do("call GroupPagesController.ShowCreate");
            _game.Do("set CreatePage.nameInput " + name);
            _game.Do("set CreatePage.tagInput " + tag);
            _game.Do("call CreatePage.OnSubmit");
            // Waits for both the model name and the own group page, because the page opens only
            // after the server confirms.
            _game.RunUntil(() => Models.group.name == name && Active<MyGroupPage>() != null);
        }

        private void JoinWolves()
        {
            Leave();
            OpenGroups();
            SearchAll();
            ShowListed("Grey Wolves");
            _game.Do("call SearchResultGroup.StartApplication");
            _game.Do("call SearchResultGroup.SubmitApplication");
            // The group with ID 2 takes applicants at once, so submitting alone ends with the user
            // in it.
            _game.RunUntil(() => Models.group.groupID == 2);
            _game.Do("call SearchPage.HideResult");
            _game.Do("call GroupPagesController.ShowMyGroup");
        }

        private static GroupMember Row(string name)
        {
            // The first member row showing that name. Throws when none is shown.
            return Object.FindObjectsOfType<GroupMember>().First(m => m.memberName.text == name);
        }

        // An applicant's row opens the application; the dialog's buttons accept or reject it.
        private void Answer(string applicant, bool accept)
        {
            // The row's action opens a dialog for the application. OK accepts and Cancel rejects,
            // and either way the applicant then leaves the applicant list.
            Press(Row(applicant).memberAction);
            _game.Do(accept ? "call Dialog.OnOkClicked" : "call Dialog.OnCancelClicked");
            _game.RunUntil(() => Models.group.applicants.All(a => a.name != applicant));
        }

        private MemberPage Editor(string member)
        {
            // Opens the member editor from that row and returns it, or null if no editor became
            // active.
            Press(Row(member).memberAction);
            return Active<MemberPage>();
        }

        [Fact]
        public void SearchListsTheGroupsWithTheirLogosAndShowsAGroup()
        {
            OpenGroups();
            SearchAll();
            // The server's data holds three groups. The scroller's show output labels each entry's
            // field as "index/field: text".
            _game.RunUntil(() => Object.FindObjectsOfType<GroupListEntry>().Length == 3);
            var list = _game.Show("GroupListScroller");
            Assert.Contains("0/groupName: Grey Wolves", list);
            Assert.Contains("1/groupBoss: Boss: Marta", list);
            Assert.Contains("2/groupMembers: 2 / 20 members", list);
            var foxes = Object.FindObjectsOfType<GroupListEntry>()[2].logo.simpleLogo;
            // The logo's three layers take their sprites from the group's image, compared here by
            // sprite name.
            Assert.Equal(new[] { "12", "6", "3" }, new[] { foxes.backgroundImage, foxes.middleImage, foxes.foregroundImage }.Select(i => i.sprite.name));

            Search("Wolves");
            _game.RunUntil(() => Object.FindObjectsOfType<GroupListEntry>().Length == 1);
            // A term with no match shows the no-data hint and removes the list scroller entirely.
            Search("zzz");
            _game.RunUntil(() => Active<SearchPage>().noDataHint.activeSelf);
            Assert.Null(Active<GroupListScroller>());
            _game.Do("call SearchPage.ResetSearch");
            ShowListed("Iron Saints");
            var shown = _game.Show("SearchResultGroup");
            Assert.Contains("groupName: [IRON] Iron Saints", shown);
            Assert.Contains("membersContainer/memberPrefab(Clone)/memberName: Lucia", shown);
            Assert.Contains("gwWon: 2", shown);
            _game.Do("call SearchPage.HideResult");
            Close();
        }

        [Fact]
        public void CreatingAGroupNeedsANameAndMakesTheUserItsBoss()
        {
            OpenGroups();
            _game.Do("call GroupPagesController.ShowCreate");
            // A set with no value leaves the name empty. The page refuses it with the name-length
            // dialog, and no createGroup request appears in the output.
            _game.Do("set CreatePage.nameInput");
            _game.Do("set CreatePage.tagInput NR");
            var mark = _game.Mark();
            _game.Do("call CreatePage.OnSubmit");
            Assert.Equal(Models.i18n.Get("group.create.nameLengthError"), Dialog.GetInstance().text.text);
            Assert.DoesNotContain("createGroup", _game.ConsoleSince(mark));
            _game.Do("call Dialog.OnOkClicked");

            _game.Do("set CreatePage.nameInput Night Riders");
            _game.Do("set CreatePage.profileTextInput We ride at night.");
            // Stepping the first logo layer before reading the image keeps it off the default. Its
            // first dot-separated part is the background sprite name checked below.
            _game.Do("call LogoLayerSelector#0.ShowNext");
            var image = Active<CreatePage>().logo.GetCurrentImage();
            _game.Do("call CreatePage.OnSubmit");
            _game.RunUntil(() => Models.group.name == "Night Riders");
            // The founder's group rank becomes 1, the rank the later rank tests treat as the
            // highest.
            Assert.Equal(("NR", image, "We ride at night.", 1), (Models.group.tag, Models.group.image, Models.group.profileText, Models.user.groupRank));
            _game.RunUntil(() => Active<MyGroupPage>() != null);
            Assert.Equal("[NR] Night Riders", Active<MyGroupPage>().groupName.text);
            Assert.Equal(image.Split('.')[0], Active<MyGroupPage>().groupIcon.simpleLogo.backgroundImage.sprite.name);
            Close();
        }

        [Fact]
        public void ApplyingCanBeWithdrawnAndAnAcceptedApplicationJoinsTheGroup()
        {
            Leave();
            OpenGroups();
            SearchAll();
            ShowListed("Desert Foxes");
            var card = Active<SearchResultGroup>();
            _game.Do("call SearchResultGroup.StartApplication");
            _game.Do("set SearchResultGroup.applicationText Hello, I am new here.");
            _game.Do("call SearchResultGroup.SubmitApplication");
            // Submitting swaps the start button for the cancel button, and cancelling swaps them
            // back. Each swap waits on the server's answer.
            _game.RunUntil(() => card.applicationCancel.gameObject.activeSelf);
            Assert.False(card.applicationStart.gameObject.activeSelf);
            _game.Do("call SearchResultGroup.CancelApplication");
            _game.RunUntil(() => card.applicationStart.gameObject.activeSelf);
            Assert.False(card.applicationCancel.gameObject.activeSelf);

            _game.Do("call SearchPage.HideResult");
            ShowListed("Iron Saints");
            // The same card object is reused for the next group. A group not taking applications
            // shows the no-application hint instead of the start button.
            Assert.True(card.noApplication.gameObject.activeSelf);
            Assert.False(card.applicationStart.gameObject.activeSelf);

            GroupJoinedEvent joined = null;
            GroupJoinedEvent.OnGroupJoinedEventDelegate onJoined = e => joined = e;
            // Subscribed before applying so the joined event cannot be missed, and removed in
            // finally even if the wait times out.
            GroupJoinedEvent.On += onJoined;
            try
            {
                _game.Do("call SearchPage.HideResult");
                ShowListed("Grey Wolves");
                _game.Do("call SearchResultGroup.StartApplication");
                _game.Do("call SearchResultGroup.SubmitApplication");
                _game.RunUntil(() => joined != null);
            }
            finally
            {
                GroupJoinedEvent.On -= onJoined;
            }
            Assert.Equal("[WOLF] Grey Wolves", joined.groupText);
            // The newly joined member gets rank 3 in the group with ID 2.
            Assert.Equal((2, 3), (Models.group.groupID, Models.user.groupRank));
            _game.Do("call SearchPage.HideResult");
            Close();
        }

        [Fact]
        public void TheBossEditsTheGroupAnswersApplicantsRanksAndDismissesMembersAndDeletesIt()
        {
            var mark = _game.Mark();
            Create("Midnight Riders", "MR");
            // Opening the new group's page marks its applications read on the server.
            _game.RunUntil(() => Models.group.numUnreadApplications == 0);
            Assert.Contains("performing markApplicationsRead", _game.ConsoleSince(mark));
            _game.Do("call MyGroupPage.ShowProfileEdit");
            _game.Do("call MyGroupPage.SaveProfileText"); // untouched: still no profile text
            Assert.Empty(Models.group.profileText);

            _game.Do("call MyGroupPage.ShowNameEdit");
            _game.Do("set MyGroupPage.nameEdit Dawn Riders");
            _game.Do("set MyGroupPage.tagEdit DR");
            _game.Do("call MyGroupPage.SaveName");
            _game.Do("call MyGroupPage.ShowProfileEdit");
            _game.Do("set MyGroupPage.profileEdit We ride at dawn.");
            _game.Do("call MyGroupPage.SaveProfileText");
            _game.Do("call MyGroupPage.ShowMotdEdit");
            _game.Do("set MyGroupPage.motdEdit Meet at the church at 8.");
            _game.Do("call MyGroupPage.SaveMotd");
            _game.Do("call MyGroupPage.ShowLogoEditor");
            _game.Do("call LogoLayerSelector#2.ShowNext");
            var image = Active<MyGroupPage>().logoEditor.GetCurrentImage();
            _game.Do("call MyGroupPage.SaveImage");
            _game.Do("call MyGroupPage.ShowSearchingOption");
            _game.Do("call Dialog.OnCancelClicked");
            // One wait covers both separate requests: the searching option declined with Cancel
            // and the new logo saved.
            _game.RunUntil(() => !Models.group.searching && Models.group.image == image);
            var page = _game.Show("MyGroupPage");
            Assert.Contains("groupName: [DR] Dawn Riders", page);
            Assert.Contains("profileText: We ride at dawn.", page);
            Assert.Contains("motd: Meet at the church at 8.", page);

            Answer("Nadia", true);
            Answer("Viktor", false);
            // Accepting one applicant and rejecting the other leaves two members, ID 2001 and the
            // user, compared as sorted ID lists.
            Assert.Equal(new[] { 2001, Models.user.userID }.OrderBy(id => id), Models.group.members.Keys.OrderBy(id => id));
            Editor("Nadia");
            // Toggle #1 sets rank 2, which the badge shows as Vice.
            _game.Do("set RankToggle#1.toggle true");
            _game.Do("call MemberPage.SaveRank");
            _game.RunUntil(() => Models.group.members[2001].groupRank == 2);
            Assert.Equal("Vice", Active<MemberPage>().memberBadge.txtRank.text);
            // Removal asks for confirmation; OK sends it and the member's ID leaves the model.
            _game.Do("call MemberPage.RemoveMember");
            _game.Do("call Dialog.OnOkClicked");
            _game.RunUntil(() => !Models.group.members.ContainsKey(2001));

            OpenGroups();
            // Deleting also needs the confirmation dialog's OK, after which the user has no group.
            _game.Do("call MyGroupPage.ShowDeleteOption");
            _game.Do("call Dialog.OnOkClicked");
            _game.RunUntil(() => !Models.user.hasGroup);
            Close();
        }

        [Fact]
        public void DismissalAndTheGroupsDeletionReachTheMember()
        {
            DismissedFromGroupEvent dismissed = null;
            DeleteGroupEvent deleted = null;
            DismissedFromGroupEvent.OnDismissedFromGroupEventDelegate onDismissed = e => dismissed = e;
            DeleteGroupEvent.OnDeleteGroupEventDelegate onDeleted = e => deleted = e;
            DismissedFromGroupEvent.On += onDismissed;
            DeleteGroupEvent.On += onDeleted;
            try
            {
                // The user joins twice, because each news item takes the group away. Each wait
                // needs both the event and the model change.
                JoinWolves();
                new GroupNews("dismissed").Run();
                _game.RunUntil(() => dismissed != null && !Models.user.hasGroup);
                JoinWolves();
                new GroupNews("deleted").Run();
                _game.RunUntil(() => deleted != null && !Models.user.hasGroup);
            }
            finally
            {
                DismissedFromGroupEvent.On -= onDismissed;
                DeleteGroupEvent.On -= onDeleted;
            }
            Assert.Equal("[WOLF] Grey Wolves", dismissed.groupText);
            Assert.Equal("[WOLF] Grey Wolves", deleted.groupText);
            Close();
        }

        [Fact]
        public void GroupWarSectorsLeadToTheAttackAndTheWarsToTheirResults()
        {
            JoinWolves();
            _game.Do("call MyGroupPage.ShowGroupWarsPage");
            _game.RunUntil(() => Object.FindObjectsOfType<GroupWarListEntry>().Length == 2);
            var wars = _game.Show("GroupWarsPage");
            Assert.Contains("0/resultText: Active", wars);
            Assert.Contains("1/opponentName: Desert Foxes", wars);
            Assert.Contains("1/resultText: Victory", wars);
            _game.Do("call GroupWarListEntry#0.OnClick"); // the active war opens on its members: Tomas, without points, greyed
            _game.RunUntil(() => Active<GroupWarDetails>() != null);
            // The members without points are picked out by their active shadow objects.
            Assert.Equal(new[] { "Tomas" }, Object.FindObjectsOfType<GroupWarInfoMemberStatsEntry>().Where(e => e.shadow.activeSelf).Select(e => e.memberName.text));
            Close();
            OpenGroups();
            _game.Do("call MyGroupPage.ShowGroupWarsPage");
            _game.RunUntil(() => Object.FindObjectsOfType<GroupWarListEntry>().Length == 2);
            _game.Do("call GroupWarListEntry#1.OnClick");
            _game.RunUntil(() => Active<GroupWarOverview>() != null);
            // Scores come formatted with thousands separators.
            Assert.Equal(("1,000", "640", "Desert Foxes"), (Active<GroupWarOverview>().myScore.text, Active<GroupWarOverview>().opponentScore.text, Active<GroupWarOverview>().opponentName.text));
            _game.Do("call GroupWarResult.ShowDetails"); // Kemal on the row that was Tomas's
            Assert.Equal(3, Object.FindObjectsOfType<GroupWarInfoMemberStatsEntry>().Length);
            Assert.DoesNotContain(Object.FindObjectsOfType<GroupWarInfoMemberStatsEntry>(), e => e.shadow.activeSelf);
            Close();

            _game.Do("call GameController.ShowMap");
            _game.Do("touch Map/GroupWarRegion/Region");
            var sectors = GameController.instance.map._groupWarRegion.sectorContainer.transform;
            // Each sector's second material colour shows who holds it. The four indices sample the
            // group's own sector, the opponent's, a contested one and a free one.
            Assert.Equal(new[] { MapColors.conqueredByGroup, MapColors.conqueredByOpponent, MapColors.battledSector, MapColors.freeSector },
                new[] { 0, 2, 3, 5 }.Select(i => sectors.GetChild(i).GetComponent<UnityEngine.Renderer>().materials[1].color));
            _game.Do("touch Map/GroupWarRegion/Sectors/Sector2");
            _game.RunUntil(() => Active<GroupWarSectorDetailsPage>() != null);
            var sector = Active<GroupWarSectorDetailsPage>();
            Assert.Equal("Pavel", sector.owner.text);
            // The attack is offered only when the button is both shown and usable.
            Assert.True(sector.startBattle.gameObject.activeSelf && sector.startBattle.interactable);
            _game.Do("call GroupWarSectorDetailsPage.OnStartBattle");
            _game.RunUntil(() => Active<global::battle.start.BattleStartController>() != null);
            Assert.Contains("opponentNamePlate/username: Pavel", _game.Show("BattleStartController"));
            // Closes the battle start screen before the war-end news is sent.
            _game.Do("call BattleController.Hide");

            GroupWarEndEvent end = null;
            GroupWarEndEvent.OnGroupWarEndEventDelegate onEnd = e => end = e;
            GroupWarEndEvent.On += onEnd;
            try
            {
                // The warEnded news fires the end event and clears the group's war. Both are
                // waited on.
                new GroupNews("warEnded").Run();
                _game.RunUntil(() => end != null && Models.group.groupWar == null);
            }
            finally
            {
                GroupWarEndEvent.On -= onEnd;
            }
            // The ended war counts as a victory, and the map's standings panel is gone.
            Assert.True(end.groupWar.IsVictory());
            Assert.False(GameController.instance.groupWarStandings.activeSelf);
            _game.Do("call GameController.ShowTown");
        }

        [Fact]
        public void RanksMayBeChangedAndMembersRemovedOnlyFromTheUsersRankDown()
        {
            // Describes what the editor allows for a member: "remove" and "save" for visible
            // buttons, then the ranks whose toggles are usable. For example, "remove save 123"
            // means all three ranks. It closes the editor before returning.
            string Editing(string member)
            {
                var editor = Editor(member);
                var may = (editor.removeButton.gameObject.activeSelf ? "remove " : "") + (editor.saveButton.gameObject.activeSelf ? "save " : "")
                    + string.Concat(editor.rankToggles.Where(t => t.interactable).Select(t => t.rank));
                _game.Do("call MyGroupPage.HideMemberEditor");
                return may.Trim();
            }

            Create("Rank Riders", "RR");
            Answer("Nadia", true);
            Answer("Viktor", true);
            // At rank 1 the user may act on every rank, including on themself.
            Assert.Equal("remove save 123", Editing("Nadia"));
            Assert.Equal("remove save 123", Editing(Models.user.name));

            GroupRankChangedEvent changed = null;
            GroupRankChangedEvent.OnGroupRankChangedEventDelegate onChanged = e => changed = e;
            GroupRankChangedEvent.On += onChanged;
            try
            {
                // Giving the accepted member rank 1 moves the user to rank 2, which the demoted
                // event and the user's rank confirm.
                Editor("Nadia");
                _game.Do("set RankToggle#0.toggle true");
                _game.Do("call MemberPage.SaveRank");
                _game.RunUntil(() => changed != null && Models.user.groupRank == 2);
                _game.Do("call MyGroupPage.HideMemberEditor");
            }
            finally
            {
                GroupRankChangedEvent.On -= onChanged;
            }
            Assert.Equal("demoted", changed.changeType);
            // At rank 2 the user may do nothing to the new rank 1, and may give the other member
            // only ranks 2 or 3.
            Assert.Equal("", Editing("Nadia"));
            Assert.Equal("remove save 23", Editing("Viktor"));

            JoinWolves();
            // In the joined group the user, at rank 3, may only remove themself, which the editor
            // labels as leaving.
            Assert.Equal("", Editing("Tomas"));
            Assert.Equal("remove", Editing(Models.user.name));
            Assert.Equal(Models.i18n.Get("group.leave.title"), Active<MyGroupPage>().memberEditor.removeText.text);
            Close();
        }

        [Fact]
        public void CountdownShowsTheTimeToTheNextWarAndGivesWayToTheStandingsDuringOne()
        {
            Create("Clock Riders", "CR");
            Close();
            var countdown = GameController.instance.groupWarCountdown.GetComponent<GroupWarCountdown>();
            _game.RunUntil(() => countdown.gameObject.activeSelf && countdown.countdown.text != "");
            // The shown text may still hold the previous minute, so either the remaining time or
            // that plus one minute, formatted, passes.
            var left = Models.all.nextGroupWar.Value - App.ServerNow;
            Assert.Contains(countdown.countdown.text, new[] { left, left + TimeSpan.FromMinutes(1) }.Select(t => Utilities.FormatTime(t)));
            Assert.False(countdown.logo.gameObject.activeSelf || countdown.opponent.activeSelf);

            // registering needs three members
            _game.Do("call GameController.ShowMap");
            _game.Do("touch Map/GroupWarRegion/Region");
            _game.RunUntil(() => Active<GroupWarRegistrationPage>() != null);
            _game.Do("call GroupWarRegistrationPage.Register");
            // A group with one member is refused with the minimum-members message.
            Assert.Equal(Models.i18n.Get("groupWar.registration.errMinMembers"), Dialog.GetInstance().text.text);
            _game.Do("call Dialog.OnOkClicked");
            OpenGroups();
            // Accepting both applicants brings the group to three members.
            Answer("Nadia", true);
            Answer("Viktor", true);
            Close();
            _game.Do("touch Map/GroupWarRegion/Region");
            _game.Do("call GroupWarRegistrationPage.Register");
            _game.RunUntil(() => Models.group.groupWarRegistration != null);
            Assert.Contains("Registered by", Active<GroupWarRegistrationPage>().regText.text);
            // Once registered, the countdown also shows the group's logo and its opponent.
            Assert.True(countdown.logo.gameObject.activeSelf && countdown.opponent.activeSelf);
            _game.Do("call GroupWarRegistrationPage.Unregister");
            _game.RunUntil(() => Models.group.groupWarRegistration == null);
            Assert.False(countdown.logo.gameObject.activeSelf);
            Close();

            // The joined group is at war, so the countdown gives way to the standings with both
            // sides' points.
            JoinWolves();
            Close();
            Assert.False(countdown.gameObject.activeSelf);
            var standings = GameController.instance.groupWarStandings.GetComponent<GroupWarStandings>();
            Assert.True(standings.gameObject.activeSelf);
            Assert.Equal(("120", "Iron Saints", "80"), (standings.myPoints.text, standings.opponentName.text, standings.opponentPoints.text));
            // Waits until the war clock reads in the 21-hour range.
            _game.RunUntil(() => standings.warCountdown.text.StartsWith("21h"));
            _game.Do("call GameController.ShowTown");
        }
    }
}
