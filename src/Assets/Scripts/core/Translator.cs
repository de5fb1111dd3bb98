/*
 * Writes the localized text for _key, optionally upper-cased, into the Text component on the same
 * GameObject whenever Localization.Changed fires while this component is enabled. It subscribes in
 * OnEnable and unsubscribes in OnDisable, and enabling it does not refresh the text by itself.
 */
using System;
using drataVio.models;
using UnityEngine;
using Object = UnityEngine.Object;

namespace drataVio.core
{
    public class Translator : MonoBehaviour
    {
        public string _key;

        public bool _upperCase;

        private void OnEnable()
        {
            Localization.Changed += OnLocalizationChanged;
        }

        private void OnDisable()
        {
            Localization.Changed -= OnLocalizationChanged;
        }

        private void OnLocalizationChanged(object sender, ChangedArgs<Localization> args)
        {
            Refresh();
        }

        private void Refresh()
        {
            // Both a missing Models.i18n and an empty key throw, rather than leaving the text
            // unchanged.
            if (Models.i18n == null)
            {
                throw new InvalidOperationException("Models.i18n not set on Localization.Changed");
            }

            if (string.IsNullOrEmpty(_key))
            {
                throw new ArgumentNullException("_key isn't set for " + gameObject.GetPath());
            }

            var text = GetComponent<UnityEngine.UI.Text>();
            if (text != null)
            {
                // Without a Text component nothing is written; ToUpper follows the current
                // culture.
                text.text = _upperCase ? Models.i18n.Get(_key).ToUpper() : Models.i18n.Get(_key);
            }
        }
    }
}
