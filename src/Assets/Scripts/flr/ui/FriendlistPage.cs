/*
 * Friend list tab. While enabled, it listens for User change events and, on each one, hands the
 * current friend list to the scroller and restarts the scroller with Vector2.up. It also opens the
 * invitation popup.
 */
using drataVio.core;
using drataVio.models;
using UnityEngine;

namespace prefabs
{
    public class FriendlistPage : TabPage
    {
        public GameObject addFriendButtonPrefab;
        public FriendlistScroller friendlistScroller;
        public InvitationPopup invitationPopup;

        private void OnEnable()
        {
            // Subscribing on enable and unsubscribing on disable means a hidden page never
            // refreshes. Enabling does not refresh by itself; only the next User change does.
            ChangeEventSource<User>.Changed += OnUserChange;
        }

        private void OnDisable()
        {
            ChangeEventSource<User>.Changed -= OnUserChange;
        }

        private void OnUserChange(object sender, ChangedArgs<User> args)
        {
            Refresh();
        }

        private void Refresh()
        {
            friendlistScroller.SetData(Models.user.friendList);
            friendlistScroller.Refresh();
        }

        public void ShowInvitationPopup()
        {
            invitationPopup.SetActive(true);
        }

        public override string GetTitle()
        {
            return Models.i18n.Get("friends");
        }
    }
}
