/*
 * Fills the profile page for the user held by the parent ProfilePagesController and handles the
 * page's buttons. RefreshUser is the entry point: it creates the achievement and medal pools on
 * first use, redraws every section, sets the action buttons and closes both editors. Edit controls
 * appear only for the signed-in user, and social actions only for other users. The friend actions
 * pass the returned user back to the parent, sending mail closes its box in the callback, and the
 * name change runs without a callback.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using static drataVio.models.Constants;
using drataVio.models.profiles;
using drataVio.models.types;
using static drataVio.models.User;
using drataVio.tutorial;
using drataVio.town;
using scene;
using scene.ui;

/**
 *  Controller for the Profile.prefab. Displays various information about a user,
 *  some of which can be edited by the user itself.
 */
namespace prefabs.profile
{
    public class ProfilePageController : MonoBehaviour, IProfilePage
    {
        /// <summary>
        /// The total medal count, used both as the denominator of the medal title and as the cap on
        /// the highest medal id shown.
        /// </summary>
        private const int NUM_MEDALS = 29;
        /// <summary>
        /// Bounds apply to the trimmed name and are inclusive, so both 3 and 32 characters are
        /// accepted.
        /// </summary>
        private const int USERNAME_MIN_LEN = 3;
        private const int USERNAME_MAX_LEN = 32;

        // =========================================================================
        // PUBLIC INSTANCE VARIABLES (SET IN INSPECTOR)
        // =========================================================================

        public ProfileImage image;
        public Button avatarBuilderButton;

        // bike
        public BikeImageController bike;
        public GameObject showBikeButton;
        public GameObject editBikeButton;

        // user section
        public GameObject usernameBox;
        public Text usernameText;

        public GameObject editUsernameBox;
        public Button editUsernameButton;   // only available on my user
        public InputField usernameInput;

        public Image rankIcon;
        public Text rankname;

        // group section
        public Logo groupIcon;
        public Text groupName;
        public Text groupStatus;

        // action buttons
        public Button btnVisitTown;
        public Button addFriend;
        public Text addFriendText;
        public Button removeFriend;
        public Text removeFriendText;
         public Image friendlistDisabledIndicator;

        // achievement and medal section
        public Text acvTitle;
        public GameObject acvContainer;
        public ProfileAchievement acvPrefab;

        public Text medalTitle;
        public GameObject medalContainer;
        public ProfileMedal medalPrefab;

        // message box
        public Button actionSendMail;
        public GameObject sendMailBox;
        public InputField sendMailInput;

        // =========================================================================
        // PRIVATE INSTANCE FIELDS
        // =========================================================================

        private GOPool<ProfileAchievement> _acvPool;
        private GOPool<ProfileMedal> _medalPool;

        public ProfilePagesController _parent;

        // =========================================================================
        // ACTIONS
        // =========================================================================

        public void RefreshUser()
        {
            // The tutorial step is queued and shown on every refresh of the user's own profile.
            if (UserHelpers.IsMyUser(_parent.user))
            {
                UiController.overlay.feedback.AddTutorialStep(Tutorial.ProfileStep()).Show();
            }

            // The pools are created on the first refresh because the achievement and medal
            // sections need them. Both are created together, so checking one is enough.
            if (_acvPool == null)
            {
                _acvPool = GOPool.Create(acvPrefab);
                _medalPool = GOPool.Create(medalPrefab);
            }

            RefreshImage();
            RefreshBike();
            RefreshName();
            RefreshGroup();
            RefreshRank();
            RefreshAchievements();
            RefreshMedals();

            // PrepareActions runs after the sections are drawn. Closing both editors drops any
            // name edit or mail draft left over from the previously shown user.
            PrepareActions();
            HideNameEditor();
            HideSendMailBox();
        }

        public void RefreshGroup()
        {
            // Without a group, the icon and rank line are hidden and the name line shows the
            // localized "no group" text.
            groupIcon.SetActive(_parent.user.group != null);
            groupStatus.SetActive(_parent.user.group != null);
            if (_parent.user.group == null) 
            {
                this.groupName.text = Models.i18n.Get("profile.noGroup");
            }
            else
            {
                this.groupIcon.SetData(_parent.user.group, true);
                this.groupName.text = _parent.user.GroupText();
                // The rank is looked up by key, so a groupRank of 2, for example, reads
                // "group.rank.2".
                this.groupStatus.text = Models.i18n.Get("group.rank." + _parent.user.groupRank); 
            }
        }

        private void RefreshName()
        {
            usernameText.text = _parent.user.name;
            editUsernameButton.SetActive(_parent.user.IsMyUser());
        }

        private void RefreshImage()
        {
            image.SetData(_parent.user);
            avatarBuilderButton.SetActive(UserHelpers.IsMyUser(_parent.user));
        }

        private void RefreshBike()
        {
            bike.SetBike(_parent.user.bike);

            editBikeButton.SetActive(_parent.user.IsMyUser());
            // The edit and show buttons are mutually exclusive, and ShowBike below routes them to
            // the builder or to the show room.
            showBikeButton.SetActive(!_parent.user.IsMyUser());
        }

        private void RefreshRank()
        {
            rankIcon.sprite = Models.con.GetRankSprite(_parent.user.rank);
            rankname.text = Models.i18n.Get("rank_" + _parent.user.rank);
        }

        private void RefreshAchievements()
        {
            if (_parent.user.IsMyUser())
            {
                // The counts come from Models.user and Models.con rather than from the shown user,
                // which is why they appear only on the user's own profile. For example, 12
                // completed out of 40 "user" achievements reads "(12 / 40)".
                acvTitle.text = 
                    string.Format("{0} ({1} / {2})", 
                                  Models.i18n.Get("profileNewAchievements"),
                                  Models.user.achievements.Count(e => e.Value.dtDone.HasValue),
                                  Models.con.achievements.Count(e => e.Value.clazz == "user"));                
            }
            else
            {
                acvTitle.text = Models.i18n.Get("profileNewAchievements");
            }

            // One entry is added per element of latestAchievements, in that order, between Mark
            // and Trim on the pool.
            _acvPool.Mark();
            foreach (var acv in _parent.user.latestAchievements)
            {
                _acvPool
                    .AddTo(acvContainer)
                    .SetData(acv.acvID, acv.stage);
            }
            _acvPool.Trim();
        }

        private void RefreshMedals()
        {
            // The done count is capped at the total, so an iteration of 5 reads "(5 / 29)" and an
            // iteration of 40 reads "(29 / 29)".
            medalTitle.text = 
                string.Format("{0} ({1} / {2})", 
                              Models.i18n.Get("profileNewMedals"),
                              Math.Min(NUM_MEDALS, _parent.user.iteration),
                              NUM_MEDALS);

            _medalPool.Mark();

            // The loop counts down from the newest unlocked id and breaks after adding the id at
            // max - 2, so the newest first and at most three are shown. An iteration of 5 gives
            // max 4 and adds 4, 3 and 2. An iteration of 1 adds only 0, and an iteration of 0
            // gives max -1, so nothing is added.
            int max = Math.Min(_parent.user.iteration - 1, NUM_MEDALS - 1);
            for (int i = max; i >= 0; i--)
            {
                _medalPool
                    .AddTo(medalContainer)
                    .SetData(i);

                // max of 3 medals displayed
                if (i <= max - 2)
                {
                    break;
                }
            }
            _medalPool.Trim();
        }

        /** Prepare action buttons based on logged in user and selected user */
        public void PrepareActions()
        {
            var isMyUser = _parent.user.IsMyUser();

            actionSendMail.SetActive(!isMyUser);
            btnVisitTown.SetActive(!isMyUser);

            // addFriend actions are only visible for other users
            addFriend.SetActive(!isMyUser);
            // Both friend buttons start visible for other users, and SetFriendAction then narrows
            // them by status.
            removeFriend.SetActive(!isMyUser);
            if (!isMyUser) 
            {
                this.SetFriendAction(_parent.user.friendStatus);
            }
        }

        private void SetFriendAction(string friendStatus)
        {
            // A status outside these five cases leaves both buttons visible and does not touch the
            // disabled indicator or the button labels. The indicator is shown only for "disabled".
            switch (friendStatus)
            {
                case "none":
                    addFriend.SetActive(true);
                    removeFriend.SetActive(false);
                    friendlistDisabledIndicator.SetActive(false);

                    addFriendText.text = Models.i18n.Get("profile.addFriend");
                    break;
                        
                case "confirmed":
                    addFriend.SetActive(false);
                    removeFriend.SetActive(true);
                    friendlistDisabledIndicator.SetActive(false);

                    removeFriendText.text = Models.i18n.Get("profile.cancelFriend");
                    break;

                case "pending":
                    addFriend.SetActive(true);
                    removeFriend.SetActive(true);
                    friendlistDisabledIndicator.SetActive(false);

                    addFriendText.text = Models.i18n.Get("profile.acceptFriend");
                    removeFriendText.text = Models.i18n.Get("profile.rejectFriend");
                    break;

                case "active":
                    addFriend.SetActive(false);
                    removeFriend.SetActive(true);
                    friendlistDisabledIndicator.SetActive(false);

                    removeFriendText.text = Models.i18n.Get("profile.removeFriend");
                    break;

                case "disabled":
                    // cannot befriend this person
                    addFriend.SetActive(false);
                    removeFriend.SetActive(false);

                    // image is always used as a placeholder
                    friendlistDisabledIndicator.SetActive(true);
                    break;
            }
        }

        public void AddFriend()
        {
            // The friend buttons are redrawn from the user returned in the action's result, not
            // from a local change of status.
            new AddFriend(_parent.user).Run(result =>
                {
                    _parent.SetUser(result.user);   // update status buttons
                });
        }

        public void RemoveFriend()
        {
            new RemoveFriend(_parent.user).Run(result =>
                {
                    _parent.SetUser(result.user);   // update status buttons
                });
        }

        public void ShowNameEditor()
        {            
            // The editor opens prefilled with the current name, and the display box is swapped out
            // while the editor is open.
            usernameInput.text = _parent.user.name;
            usernameBox.SetActive(false);
            editUsernameBox.SetActive(true);
        }

        public void HideNameEditor()
        {
            usernameBox.SetActive(true);
            editUsernameBox.SetActive(false);
        }

        public void SaveUsername()
        {
            string username = usernameInput.text.Trim();
            // Names that are too short and too long both get the same minLength error message. For
            // example, "  ab  " trims to "ab" with a length of 2 and is rejected, and the editor
            // stays open.
            if (username.Length < USERNAME_MIN_LEN || username.Length > USERNAME_MAX_LEN)
            {
                Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("username.minLengthError"));
                return;
            }

            // An unchanged name sends no request, and the editor closes either way. This method
            // does not update usernameText itself.
            if (username != _parent.user.name)
            {
                new ModifyUser("name", username).Run();
            }
            HideNameEditor();
        }

        public void ShowSendMailBox()
        {
            // The input is cleared on every open, so an earlier draft is not sent again.
            sendMailInput.text = string.Empty;
            sendMailBox.SetActive(true);
        }

        public void HideSendMailBox()
        {
            sendMailBox.SetActive(false);
        }

        public void SendMail()
        {
            string body = sendMailInput.text.Trim();
            // A body of only whitespace trims to empty and is rejected the same way as an empty
            // body.
            if (string.IsNullOrEmpty(body))
            {
                Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("message.compose.noMessage"));
                return;
            }

            // The box closes only inside the callback, so the text stays in place until the action
            // reports back.
            new SendMessage(_parent.user.userID, body, "user").Run(result =>
                {
                    HideSendMailBox();
                });
        }

        public void ShowTown()
        {
            // The user is captured in a local so that both callbacks use this user, even if
            // _parent.user changes before they run.
            var townUser = this._parent.user;
            GameController.instance.town.VisitTown(townUser, 
                () =>
                {
                    UserHelpers.DisplayProfile(townUser);
                }, 
                () =>
                {
                    // show profile must use this popup
                    UiController.headUpDisplay.Show(HeadUpDisplayController.View.MAIN);
                });

            // The visit is registered first; then the town is shown, the head-up display switches
            // to the exit-town view, and the fullscreen overlay is closed.
            GameController.instance.ShowTown(true, false, null);
            UiController.headUpDisplay.Show(HeadUpDisplayController.View.EXIT_TOWN);
            UiController.overlay.HideFullscreen();
        }

        public void SwitchToGroup()
        {
            // On the user's own profile, the group comes from Models.user and Models.group, so
            // nothing happens when the user has no group.
            if (_parent.user.IsMyUser())
            {
                if (Models.user.hasGroup)
                {
                    UiController.overlay.HideFullscreen();
                    GroupHelpers.DisplayProfile(Models.group);
                }
            }
            else if (_parent.user.group != null)
            {
                var group = _parent.user.group; // hiding the window clears its user
                UiController.overlay.HideFullscreen();
                GroupHelpers.DisplayProfile(group);
            }
        }

        public void ShowAchievements()
        {
            // The achievements, medals and avatar pages open only from the user's own profile. On
            // another user's profile these calls do nothing.
            if (UserHelpers.IsMyUser(_parent.user))
                _parent.ShowAchievements();
        }

        public void ShowMedals()
        {
            if (UserHelpers.IsMyUser(_parent.user))
                _parent.ShowMedals();
        }

        public void ShowAvatar()
        {
            if (UserHelpers.IsMyUser(_parent.user))
                _parent.ShowAvatar();
        }

        public void ShowBike()
        {
            // The user's own bike opens the builder, and any other user's bike opens the show room
            // page, which only displays it.
            if (UserHelpers.IsMyUser(_parent.user))
            {
                _parent.ShowBikeBuilder();
            }
            else
            {
                _parent.ShowShowRoom();
            }
        }
    }
}
