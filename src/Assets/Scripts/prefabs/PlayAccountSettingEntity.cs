/*
 * Settings row for linking the platform play account. On each User change event it shows the row
 * with the Google Play icon and label, and colours the button by whether the user has a play
 * account. A click links the account through the platform helper, or shows a dialog when the play
 * service is not connected.
 */
using drataVio.core;
using drataVio.models;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class PlayAccountSettingEntity : MonoBehaviour
    {
        public Color buttonColorOn;
        public Color buttonColorOff;
        public Image icon;
        public Sprite googlePlayIcon;
        public Sprite gameCenterIcon;
        public Text labelText;
        public Text buttonText;
        public Image buttonImage;
        public GameObject headline;
        public GameObject button;

        void OnEnable()
        {
            ChangeEventSource<User>.Changed += OnUserChanged;
        }

        void OnDisable()
        {
            ChangeEventSource<User>.Changed -= OnUserChanged;
        }

        void OnUserChanged(object sender, ChangedArgs<User> e)
        {
            Refresh();
        }

        void Refresh()
        {
            // Both parts are switched on with every refresh, whatever their earlier state.
            headline.SetActive(true);
            button.SetActive(true);

            buttonImage.color = Models.user.hasPlayAccount ? buttonColorOn : buttonColorOff;
            buttonText.text = Models.user.hasPlayAccount ? Models.i18n.Get("connected") : Models.i18n.Get("connect");
            icon.sprite = googlePlayIcon;
            labelText.text = Models.i18n.Get("setting_playAccountGooglePlay");
        }

        public void OnButtonClicked()
        {
            // Nothing happens when the account is already linked or when the helper returns no
            // platform.
            if (Models.user.hasPlayAccount) {
                return;
            }

            var play = PlayPlatformHelper.GetPlayPlatform();
            if (play == null) return;
            
            // Linking needs a connected play service; otherwise only the explanatory dialog is
            // shown.
            if (play.IsConnected()) {
                play.LinkAccount();
            } else {
                Dialog.Show(Models.i18n.Get("googlePlayNotConnectedTitle"), Models.i18n.Get("googlePlayNotConnectedText"));
            }
        }
    }
}
