/*
 * Popup offering invitation channels. Mail and Facebook listeners are always attached, and
 * WhatsApp only on devices whose model string contains "iPhone". Each channel builds localized
 * text containing the store URL, plus the user's name for mail and Facebook. That text goes either
 * to the Facebook SDK or into a URL opened with Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using drataVio.models;

public class InvitationPopup : MonoBehaviour
{

    public Button _btnMail;
    public Button _btnFacebook;
    public Button _btnWhatsApp;

    void Start()
    {
        _btnMail.onClick.AddListener(SendMailInvitation);
        _btnFacebook.onClick.AddListener(SendFacebookInvitation);

        // The WhatsApp listener is attached only in the branch where the button is shown.
        if (SystemInfo.deviceModel.Contains("iPhone"))
        {
            _btnWhatsApp.onClick.AddListener(SendWhatsAppInvitation);
            _btnWhatsApp.gameObject.SetActive(true);
        }
        else
        {
            _btnWhatsApp.gameObject.SetActive(false);
        }
    }

    private void SendFacebookInvitation()
    {
        // A Facebook app request is sent only while logged in; otherwise an error dialog is shown
        // and nothing is sent.
        if (FB.IsLoggedIn)
        {
            FB.AppRequest(
                Models.i18n.Get("friends.inviteFacebookText", 
                    "name", Models.user.name,
                    "storeUrl", Models.con.game.storeUrl),
                null, null, null, null, string.Empty, 
                Models.i18n.Get("friends.inviteFacebookTitle"),
                null);
        } else
        {
            Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("friends.errFbNotLoggedIn"));
        }
    }

    public void SendMailInvitation()
    {
        // EscapeURL encodes spaces as "+". A mailto link does not read "+" as a space, so each one
        // is replaced with %20.
        string subject = WWW.EscapeURL(Models.i18n.Get("friends.inviteMailTitle")).Replace("+", "%20");
        string body = WWW.EscapeURL(Models.i18n.Get("friends.inviteMailText", "name", Models.user.name, "storeUrl", Models.con.game.storeUrl)).Replace("+", "%20");

        Application.OpenURL("mailto:?subject=" + subject + "&body=" + body);
    }

    private void SendWhatsAppInvitation()
    {
        // Only the store URL is inserted into the WhatsApp text; the user's name is not part of
        // it.
        string content = WWW.EscapeURL(Models.i18n.Get("friends.inviteWhatsAppText", "storeUrl", Models.con.game.storeUrl));

        Application.OpenURL("whatsapp://send?text=" + content);
    }
}
