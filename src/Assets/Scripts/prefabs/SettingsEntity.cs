/*
 * Draws one boolean setting, looked up by settingName, as a labelled toggle button. A click flips
 * the value, and the setting's Changed event or a localization change redraws the button colour,
 * the on/off text and the label from key "setting_"+settingName.
 */
using drataVio.models;
using drataVio.models.types;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class SettingsEntity : MonoBehaviour
    {
        public Color buttonColorOn;

        public Color buttonColorOff;

        public string settingName;

        public Text labelText;

        public Text buttonText;

        public Image buttonImage;

        /// <summary>
        /// Looked up again on every enable, so the subscriptions attach to the current instance.
        /// OnDisable detaches from that same object.
        /// </summary>
        private Settings _setting;

        private void OnEnable()
        {
            this._setting = Settings.instance[this.settingName];
            this._setting.Changed += this.OnSettingChanged;
            ChangeEventSource<Localization>.Changed += this.OnLocalizationChanged;
        }

        private void OnDisable()
        {
            this._setting.Changed -= this.OnSettingChanged;
            ChangeEventSource<Localization>.Changed -= this.OnLocalizationChanged;
        }

        private void OnLocalizationChanged(object sender, ChangedArgs<Localization> e)
        {
            this.Refresh();
        }

        private void OnSettingChanged(bool isEnabled)
        {
            this.Refresh();
        }

        /// <summary>
        /// Redraws only on events, not on enable. For a settingName such as "sound", the label key
        /// would be "setting_sound".
        /// </summary>
        protected virtual void Refresh()
        {
            bool isEnabled = this._setting.IsEnabled();
            this.buttonImage.color = isEnabled ? buttonColorOn: buttonColorOff;
            this.buttonText.text = isEnabled ? Models.i18n.Get("on") : Models.i18n.Get("off");
            this.labelText.text = Models.i18n.Get("setting_"+settingName);
        }

        public void OnButtonClicked()
        {
            // Does not redraw here; the setting's Changed event triggers Refresh.
            this._setting.ToggleValue();
        }
    }
}
