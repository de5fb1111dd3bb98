/*
 * A settings row that resets the account after a confirmation dialog. The dialog runs ResetUser,
 * and only in its completion callback runs a Refresh action and slides the dialog out.
 */
using drataVio.core.actions;
using drataVio.models;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class ResetAccountSettingEntity : MonoBehaviour
    {
        public Text labelText;

        public Text buttonText;

        public Image buttonImage;

        private void OnEnable()
        {
            ChangeEventSource<Localization>.Changed += this.OnLocalizationChanged;
        }

        private void OnDisable()
        {
            ChangeEventSource<Localization>.Changed -= this.OnLocalizationChanged;
        }

        private void OnLocalizationChanged(object sender, ChangedArgs<Localization> e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Only called on Localization changes, so the texts are written only when such an event
        /// arrives while the row is enabled.
        /// </summary>
        private void Refresh()
        {
            this.buttonText.text = Models.i18n.Get("reset");
            this.labelText.text = Models.i18n.Get("setting_reset");

        }

        public void OnButtonClicked()
        {
            Dialog.Show(
                Models.i18n.Get("resetAccountDialogTitle"),
                Models.i18n.Get("resetAccountDialogText"),
                Models.i18n.Get("resetAccount"),
                delegate(Dialog dialog)
                {
                    // The dialog stays open until ResetUser calls back. Refreshing and closing
                    // happen only after that.
                    new ResetUser().Run(a => {
                        new Refresh().Run();
                        dialog.SlideOut();
                    });
                },
                Models.i18n.Get("cancel"));

        }
    }
}
