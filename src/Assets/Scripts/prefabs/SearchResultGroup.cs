/*
 * Shows a group's profile: base info, application controls, members and applicants, achievements
 * and group war stats. DisplayGroup stores the group and runs the Prepare steps in order before
 * activating itself, so every step reads _group. The application buttons act as a small state
 * machine. Start opens the text field, submit sends it and shows cancel once the action's callback
 * runs, and cancel withdraws the application and shows start again.
 */
using System;
using drataVio.models;
using drataVio.core;
using drataVio.models.profiles;
using UnityEngine;
using UnityEngine.UI;
using drataVio.core.actions;

namespace prefabs
{
    public class SearchResultGroup : MonoBehaviour
    {
        public Button myGroup;
        public Button createGroup;

        public Logo groupIcon;
        public Text groupName;
        public Text points;
        public Text memberCount;
        public Text maxMembers;
        public Text profileText;
        
        public GroupMember memberPrefab;
        public GameObject membersContainer;

        // Group war stats
        public Text gwTotal;
        public Text gwWon;
        public Text gwLost;
        public Text gwRatioText;
        public Image gwRatio;

        public Button applicationStart;
        public Button applicationStop;
        public Button applicationSubmit;
        public Button applicationCancel;
        public InputField applicationText;

        public Text noApplication;

        public GroupAchievement acvPrefab;
        public GameObject acvContainer;

        //Members
        IGroupProfileable _group;
        /// <summary>
        /// These pools are static, so they are built once from the prefabs of whichever instance
        /// first calls DisplayGroup and shared by every SearchResultGroup.
        /// </summary>
        static GOPool<GroupMember> _memberPool;
        static GOPool<GroupAchievement> _acvPool;

        public void DisplayGroup(IGroupProfileable group)
        {
            if (_memberPool == null)
            {
                _memberPool = GOPool.Create<GroupMember>(memberPrefab);
                _acvPool = GOPool.Create<GroupAchievement>(acvPrefab);
            }

            myGroup.SetActive(Models.user.hasGroup);
            // Create is offered only to players without a group who are allowed to create one.
            createGroup.SetActive(!Models.user.hasGroup && Models.user.CanCreateGroup());

            _group = group;
            PrepareBaseInfo();
            PrepareApplication();
            PrepareMembersAndApplicants();
            PrepareAchievements();
            PrepareGroupWarStats();
            gameObject.SetActive(true);
        }

        public bool ContainsUserGroup()
        {
            // Compares group IDs only, against the player's own group in Models.group.
            return _group.groupID == Models.group.groupID;
        }

        protected void PrepareBaseInfo()
        {
            groupName.text = string.Format("[{0}] {1}", _group.tag, _group.name);
            points.text = Models.i18n.Get("group.points", new object[] { "points", _group.rankPoints.ToString("N0") });
            memberCount.text = _group.members.Count.ToString();
            maxMembers.text = Group.MAX_MEMBERS.ToString();
            // A profile text made only of whitespace counts as empty and is replaced by an italic
            // placeholder centred in the box.
            if (_group.profileText.Trim() != String.Empty)
            {
                profileText.text = _group.profileText;
                profileText.alignment = TextAnchor.MiddleLeft;
            }
            else
            {
                profileText.text = Models.i18n.Get("group.noProfileText").Italic();
                profileText.alignment = TextAnchor.MiddleCenter;
            }
            groupIcon.SetData(_group, true);
        }

        protected void PrepareApplication()
        {
            // Start shows when the player has no group, the group is searching and no application
            // is pending; cancel shows in the same case with a pending application. The
            // noApplication text shows when the group is not searching. A player who already has a
            // group sees none of these.
            applicationStart.SetActive(!Models.user.hasGroup && _group.searching && !_group.applying);
            applicationStop.SetActive(false);
            applicationSubmit.SetActive(false);
            applicationCancel.SetActive(!Models.user.hasGroup && _group.searching && _group.applying);
            applicationText.SetActive(false);
            noApplication.SetActive(!Models.user.hasGroup && !_group.searching);
        }

        protected void PrepareMembersAndApplicants()
        {
            _memberPool.Mark();

            foreach (var member in _group.members.Values)
            {
                _memberPool.AddTo(membersContainer).Init(_group, member);
            }

            // Applicants exist only on the Group type, so any other IGroupProfileable lists its
            // members only, and applicant rows follow member rows.
            var group = _group as Group;
            if (group != null)
            {
                foreach (var applicant in group.applicants)
                {
                    _memberPool.AddTo(membersContainer).Init(group, applicant);
                }
            }

            _memberPool.Trim();
        }

        protected void PrepareAchievements()
        {
            _acvPool.Mark();
            foreach (var acv in _group.achievements)
            {
                _acvPool.AddTo(acvContainer).Init(acv.acvID, acv.stage);
            }
            _acvPool.Trim();
        }

        protected void PrepareGroupWarStats()
        {
            var totalNum = (float)_group.groupWarsTotal;
            var wonNum = (float)_group.groupWarsWon;
            var lostNum = totalNum - wonNum;
            // Floats keep the division from truncating: 8 total and 6 won give 2 lost, a 0.75 fill
            // and a percentage text with no decimals. With no wars, the ratio is 0 instead of a
            // division by zero.
            var ratio = (totalNum > 0 ? wonNum / totalNum : 0);

            gwTotal.text = totalNum.ToString("N0");
            gwWon.text = wonNum.ToString("N0");
            gwLost.text = lostNum.ToString("N0");
            gwRatioText.text = ratio.ToString("P0");
            gwRatio.fillAmount = ratio;
        }

        public void StartApplication()
        {
            // Players who may not join get an explanatory dialog, and the form stays closed.
            if (!Models.user.CanJoinGroup())
            {
                Dialog.Show(Models.i18n.Get("group.join.noChurchTitle"), Models.i18n.Get("group.join.noChurchMessage"));
                return;
            }

            applicationText.text = string.Empty;
            applicationStart.SetActive(false);
            applicationStop.SetActive(true);
            applicationSubmit.SetActive(true);
            applicationText.SetActive(true);
        }

        public void StopApplication()
        {
            applicationStart.SetActive(true);
            applicationStop.SetActive(false);
            applicationSubmit.SetActive(false);
            applicationText.SetActive(false);
        }

        public void SubmitApplication()
        {
            // This is the same check as in StartApplication, but here it fails without a dialog.
            if (!Models.user.CanJoinGroup())
            {
                return;
            }

            // The message is trimmed, and the buttons switch to cancel only inside the action's
            // callback.
            new AddApplication(_group.groupID, applicationText.text.Trim()).Run(result =>
            {
                applicationStop.SetActive(false);
                applicationSubmit.SetActive(false);
                applicationText.SetActive(false);
                applicationCancel.SetActive(true);
            });
        }

        public void CancelApplication()
        {
            // Start reappears only when the cancel action's callback runs.
            new CancelApplication(_group.groupID).Run(result =>
            {
                applicationStart.SetActive(true);
                applicationCancel.SetActive(false);
            });
        }
    }
}
