/*
 * Settings row for linking a Facebook login. On each User change event it colours and labels the
 * button by whether the user already has Facebook credentials. A click on an unlinked account
 * fetches an access token and sends it with AddCredentialsFacebook, then shows a success dialog
 * and refreshes.
 */
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class FacebookSettingEntity : MonoBehaviour
    {
        public Color buttonColorOn;
        public Color buttonColorOff;
        public Text labelText;
        public Text buttonText;
        public Image buttonImage;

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
            buttonImage.color = Models.user.hasFacebook ? buttonColorOn : buttonColorOff;
            buttonText.text = Models.user.hasFacebook ? Models.i18n.Get("connected") : Models.i18n.Get("connect");
            labelText.text = Models.i18n.Get("setting_facebook");
        }

        public void OnButtonClicked()
        {
            // A click on an account that is already linked is ignored.
            if (Models.user.hasFacebook) {
            	return;
            }

        	FacebookHelper.GetAccessToken(accessToken => {
                // A null or empty token ends the flow without a request or a message.
                if (!string.IsNullOrEmpty(accessToken))
                {
                	new AddCredentialsFacebook(accessToken).Run((DefaultResult r) => {
                        var title = Models.i18n.Get("addFacebookCredentialsSuccessfulTitle");
                        var message = Models.i18n.Get("addFacebookCredentialsSuccessfulText");
                        var okButton = Models.i18n.Get("ok");
                        Dialog.Show(title, message, okButton);
                        // Redraws from Models.user, so the button shows whatever hasFacebook holds
                        // at this point.
                        Refresh();
                    });
                }
            });
        }
    }
}
