/*
 * A settings row for the web account. Button colour and text follow Models.user.hasEmail, and a
 * click opens the fullscreen "addCredentials" overlay.
 */
using drataVio.models;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class WebAccountSettingEntity : MonoBehaviour
    {

        public Color buttonColorOn;

        public Color buttonColorOff;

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
        /// Only runs on localization changes, so the connected state shown is the one read at the
        /// last such change.
        /// </summary>
        private void Refresh()
        {
            this.buttonImage.color = Models.user.hasEmail ? buttonColorOn : buttonColorOff;
            this.buttonText.text = Models.user.hasEmail ? Models.i18n.Get("connected") : Models.i18n.Get("connect");
            this.labelText.text = Models.i18n.Get("setting_webAccount");

        }

        public void OnButtonClicked()
        {
            UiController.overlay.ShowFullscreen("addCredentials");
        }
    }
}
