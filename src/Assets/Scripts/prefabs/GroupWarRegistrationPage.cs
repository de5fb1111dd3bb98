/*
 * Page where a group registers for or leaves the next group war. While enabled it follows
 * Group.Changed and rebuilds itself through Refresh, which hides the window when the user has no
 * group or a war is already running. Otherwise it shows either the register button or the current
 * registration (who registered and when) with an unregister button. Register and Unregister send
 * their request and call Refresh when the result arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.core.actions;
using drataVio.models;

namespace prefabs
{
    public class GroupWarRegistrationPage : Page
    {
        public GameObject registerButton;
        public GameObject unregisterButton;
        public Logo logo;
        public Text regText;
        
        public override string GetTitle()
        {
            return Models.i18n.Get("groupSectorTitle");
        }
        
        private void OnEnable()
        {
            // Subscribed only while enabled and removed in OnDisable, so a hidden page receives no
            // group updates.
            Group.Changed += OnGroupChanged;
        }

        private void OnDisable()
        {
            Group.Changed -= OnGroupChanged;
        }

        private void Refresh()
        {
            // Both guards close the page, because registration makes no sense without a group or
            // while a war is in progress.
            if (!Models.user.hasGroup)
            {
                UnityEngine.Debug.Log("GroupWarRegistrationPage opened/refreshed without group");
                Window.Hide(true);
                return;
            }

            if (Models.group.groupWar != null)
            {
                UnityEngine.Debug.Log("GroupWarRegistrationPage opened/refreshed during groupWar");
                Window.Hide(true);
                return;
            }

            var reg = Models.group.groupWarRegistration;
            if (reg == null)
            {
                unregisterButton.SetActive(false);
                // The register button is shown only when the group meets the rule tested by
                // CanRegisterForGroupWar.
                registerButton.SetActive(Models.group.CanRegisterForGroupWar());
                regText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                // The member name and local short time are inserted as bold, coloured rich text
                // into the localized registration sentence.
                var text = Models.i18n.Get("groupWar.registration.memberText",
                    "name", reg.member.name.Bold().Color("#01ADEFFF"),
                    "time", reg.dt.ToLocalTime().ToString("t").Bold().Color("#00AA3DFF"));

                regText.text = text;

                registerButton.SetActive(false);
                unregisterButton.SetActive(Models.group.CanUnregisterFromGroupWar());
                regText.transform.parent.gameObject.SetActive(true);
                logo.SetData(reg.member, true);
            }
        }
        
        public void Register()
        {
            // The same rule is checked again on click; when it fails, the min-members error is
            // shown and no request is sent.
            if (!Models.group.CanRegisterForGroupWar())
            {
                Dialog.Show(
                    Models.i18n.Get("error"),
                    Models.i18n.Get("groupWar.registration.errMinMembers")
                );
                return;
            }
            
            new RegisterForGroupWar().Run((result) =>
            {
                // The page is rebuilt from the model once the server has answered.
                this.Refresh();
            });
        }

        public void Unregister()
        {
            new UnregisterFromGroupWar().Run((result) =>
            {
                this.Refresh();
            });
        }

        public void OnGroupChanged(object sender, ChangedArgs<Group> args)
        {
            this.Refresh();
        }
    }
}
