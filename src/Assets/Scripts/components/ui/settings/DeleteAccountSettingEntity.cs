/*
 * Settings row for deleting the account. Its label and button texts are set on each Localization
 * change event received while enabled. Its button opens a confirmation dialog before anything is
 * deleted.
 */
using drataVio.core.actions;
using drataVio.models;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class DeleteAccountSettingEntity : MonoBehaviour
    {
        public Text labelText;
        public Text buttonText;
        public Image buttonImage;

        void OnEnable()
        {
            ChangeEventSource<Localization>.Changed +=  OnLocalizationChanged;
        }

        void OnDisable()
        {
            ChangeEventSource<Localization>.Changed -=  OnLocalizationChanged;
        }

        void OnLocalizationChanged(object sender, ChangedArgs<Localization> e)
        {
            Refresh();
        }

        void Refresh()
        {
            buttonText.text = Models.i18n.Get("delete");
            labelText.text = Models.i18n.Get("setting_delete");
        }

        public void OnButtonClicked()
        {
            Dialog.Show(  
                Models.i18n.Get("deleteAccountDialogTitle"),
                Models.i18n.Get("deleteAccountDialogText"),
                Models.i18n.Get("deleteAccount"),
                dialog =>
                {
                    // Only the confirm button starts the DeleteUser action. Cancel is passed no
                    // callback, so it only dismisses.
                    new DeleteUser().Run();
                },
                Models.i18n.Get("cancel")
            );
        }
    }
}
