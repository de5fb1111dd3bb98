/*
 * Form for founding a new group. While enabled, it relabels its captions whenever the localization
 * changes. Each time it is enabled, it seeds the logo builder with a random logo. OnSubmit checks
 * the player's right to create a group, then the trimmed name length, then the trimmed tag length,
 * and shows an error dialog on the first failed check. If all pass, it sends name, tag, profile
 * text and logo string, and opens the group fullscreen view when the action's callback runs.
 */
using System;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class CreatePage : MonoBehaviour
    {
        public Text nameCaption;
        public Text tagCaption;
        public Text profileTextCaption;
        public Text submitCaption;

        public InputField nameInput;
        public InputField tagInput;
        public InputField profileTextInput;

        public LogoBuilderPage logo;

        void OnEnable()
        {
            // This subscription is paired with the removal in OnDisable, so captions are only
            // updated by Changed events while the page is enabled.
            Localization.Changed += OnLocalizationChanged;
            InitRandomLogo();
        }

        void OnDisable()
        {
            Localization.Changed -= OnLocalizationChanged;
        }

        private void OnLocalizationChanged(object sender, ChangedArgs<Localization> e)
        {
            nameCaption.text = Models.i18n.Get("group.create.name");
            tagCaption.text = Models.i18n.Get("group.create.tag");
            profileTextCaption.text = Models.i18n.Get("group.create.profileText");
            submitCaption.text = Models.i18n.Get("group.create.submit");
        }



        public void OnSubmit()
        {
            if (!Models.user.CanCreateGroup())
            {
                Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("group.create.rankError"));
                return;
            }

            // Length limits apply to the trimmed text, so "  ab  " counts as 2 characters; the
            // profile text is sent untrimmed.
            var groupName = nameInput.text.Trim();
            var groupTag = tagInput.text.Trim();
            if (groupName.Length < Group.NAME_MIN_LENGTH || groupName.Length > Group.NAME_MAX_LENGTH)
            {
                Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("group.create.nameLengthError"));
                return;
            }

            if (groupTag.Length < Group.TAG_MIN_LENGTH || groupTag.Length > Group.TAG_MAX_LENGTH)
            {
                Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("group.create.tagLengthError"));
                return;
            }

            new CreateGroup(groupName, groupTag, profileTextInput.text, logo.GetCurrentImage()).Run(result =>
            {
                scene.ui.UiController.overlay.ShowFullscreen("group");
            });
        }

        private void InitRandomLogo()
        {
            // The logo string has the form background.middle.foreground, as LogoBuilderPage
            // formats it; middle and foreground fall in 1 to 7 because Next excludes its upper
            // bound, e.g. "12.3.5".
            var random = new System.Random();

            // background between 1 and 15
            var image = string.Format("{0}.{1}.{2}", random.Next(1, 16), random.Next(1, 8), random.Next(1, 8));
            logo.SetLogo(image);
        }
    }
}
