/*
 * Shows a profile's picture and, when asked, makes it open that profile on a click. SetData clears
 * the stored action and lets the profile call back the Visit overload for its kind, which switches
 * between the avatar and the simple logo and, for users and groups only, stores how to display the
 * profile. The button is interactable only when the caller asked for a click and a Visit stored an
 * action. NPC and admin profiles therefore never become clickable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using drataVio.models.profiles;
using prefabs.profile;
using scene.audio;

namespace prefabs
{
    /// <summary>
    /// The picture of a profile: a user's avatar, or the three-layer logo of a group (admins and NPCs have one too).
    /// When clickable, a click displays the profile.
    /// </summary>
    public class Logo : MonoBehaviour, IProfileView
    {
        public ProfileImage avatar;
        public SimpleLogo simpleLogo;
        public Button button;

        private Action _displayProfile;

        private void Awake()
        {
            // The listener is added once per component, and OnClick decides at click time whether
            // anything happens.
            button.onClick.AddListener(OnClick);
        }

        public void SetData(IProfile profile, bool clickable = false)
        {
            // Cleared first so an action from a previously shown profile cannot survive when this
            // profile's Visit sets none.
            _displayProfile = null;
            profile.Accept(this);
            // Visit always runs, so the picture is set even when the logo is not clickable; only
            // the action is dropped.
            if (!clickable)
            {
                _displayProfile = null;
            }
            button.interactable = _displayProfile != null;
        }

        public void OnClick()
        {
            if (_displayProfile == null)
            {
                return;
            }

            Sound.BUTTON.Play();
            _displayProfile();
        }

        public void Visit(IUserProfile profile)
        {
            ShowAvatar(true);
            avatar.SetData(profile);
            _displayProfile = () => UserHelpers.DisplayProfile(profile);
        }

        public void Visit(INpcProfile profile)
        {
            ShowAvatar(false);
            // NPCs and admins both use the "admin" logo style and store no display action.
            simpleLogo.SetData("admin", profile.image);
        }

        public void Visit(IGroupProfile profile)
        {
            ShowAvatar(false);
            simpleLogo.SetData("group", profile.image);
            _displayProfile = () => GroupHelpers.DisplayProfile(profile);
        }

        public void Visit(IAdminProfile profile)
        {
            ShowAvatar(false);
            simpleLogo.SetData("admin", profile.image);
        }

        /// <summary>
        /// Exactly one of the avatar and the simple logo is active after each Visit.
        /// </summary>
        private void ShowAvatar(bool show)
        {
            avatar.gameObject.SetActive(show);
            simpleLogo.gameObject.SetActive(!show);
        }
    }
}
