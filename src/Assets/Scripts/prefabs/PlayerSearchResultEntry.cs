/*
 * One row of the player search results. Init fills the avatar, name, rank icon and group line from
 * a profile, and sets the friend buttons from its friend status. The add and remove friend actions
 * rerun Init with the user in the action's result, so the row reflects the new status. A message
 * panel can be opened to send trimmed text to this player; it is closed and cleared after sending,
 * on cancel, or when the text is empty.
 */
using System;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.profiles;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class PlayerSearchResultEntry : MonoBehaviour
    {
        public Logo logo;
        public Text userName;
        public Text groupInfo;
        public Text groupRank;
        public Image rankIcon;
        public Button addFriend;
        public Button removeFriend;
        public GameObject sendMessageContainer;
        public InputField message;

        //Members
        IUserProfileable _profile;

        //Initialized by outside caller with profile object (can be also just UserCompare).
        public void Init(IUserProfileable profile)
        {
            _profile                    = profile;

            logo.SetData(_profile, true);
            userName.text               = profile.name;
            rankIcon.sprite             = UserHelpers.RankIcon(profile);

            if (profile.group == null)
            {
                // Players without a group get both group labels blanked, so text from a previously
                // shown profile does not remain on a reused row.
                groupInfo.text = groupRank.text = string.Empty;
            } else
            {
                // The group line is shown as "[TAG] Name", and the rank key is "group.rank." plus
                // the profile's groupRank.
                groupInfo.text          = "[" + profile.group.tag + "] " + profile.group.name;
                groupRank.text          = Models.i18n.Get("group.rank." + profile.groupRank);
            }

            SetFriendAction(_profile.friendStatus);          
        }

        // Add/remove functions.

        void SetFriendAction(string friendStatus)
        {
            // A pending status shows both buttons; a status not listed here leaves the buttons as
            // they were.
            switch (friendStatus)
            {
                case "none":
                    addFriend.SetActive(true);
                    removeFriend.SetActive(false);
                    break;
                case "confirmed":
                    addFriend.SetActive(false);
                    removeFriend.SetActive(true);
                    break;
                case "pending":
                    addFriend.SetActive(true);
                    removeFriend.SetActive(true);
                    break;
                case "active":
                    addFriend.SetActive(false);
                    removeFriend.SetActive(true);
                    break;
            }
        }

        public void StartSendMessage()
        {
            sendMessageContainer.SetActive(true);
        }

        public void SendMessage()
        {
            var trimmedMessage = message.text.Trim();
            // Whitespace-only input counts as empty and just closes the panel without sending.
            if (string.IsNullOrEmpty(trimmedMessage))
            {
                CancelMessage();
                return;
            }

            // The panel stays open until the send action's callback runs.
            new SendMessage(_profile.userID, trimmedMessage, "user").Run(result =>
                {
                    CancelMessage();
                });
        }

        public void CancelMessage()
        {
            sendMessageContainer.SetActive(false);
            message.text = string.Empty;
        }

        public void AddFriend()
        {
            new AddFriend(_profile).Run(result =>
                {
                    Init(result.user);
                });
        }

        public void RemoveFriend()
        {
            new RemoveFriend(_profile).Run(result =>
                {
                    Init(result.user);
                });
        }
    }
}
