/*
 * Lets the player assemble a group logo from three layers shown in a preview. Awake reparents the
 * preview and the layer selectors into their containers, resets their scale and subscribes to
 * selector changes. SetLogo loads a dotted background.middle.foreground string into the preview
 * and moves the selectors to match. Each selector change rebuilds the preview from the three
 * selected indices, and GetCurrentImage reads them back in the same dotted form.
 */
using UnityEngine;

namespace prefabs
{
    public class LogoBuilderPage : Page
    {
        public GameObject _previewLayer;
        public SimpleLogo _preview;

        public GameObject _selectorContainer;
        public LogoLayerSelector[] _layerSelectors;

        void Awake()
        {
            _preview.transform.SetParent(_previewLayer.transform);
            _preview.gameObject.SetActive(true);

            foreach (var layer in _layerSelectors)
            {
                layer.transform.SetParent(_selectorContainer.transform);
                layer.gameObject.SetActive(true);
                layer.onValueChanged += OnLayerUpdated;
            }

            _preview.transform.localScale = new Vector3(1f, 1f, 1f);
            foreach (Transform child in _selectorContainer.transform)
            {
                child.localScale = new Vector3(1f, 1f, 1f);    
            }
        }


        public override string GetTitle()
        {
            return drataVio.models.Models.i18n.Get("profile.editLogo");
        }

        public void SetLogo(string imageString)
        {
            _preview.SetData("group", imageString);

            // Selector order is fixed: index 0 is background, 1 is middle and 2 is foreground,
            // matching the order in GetCurrentImage and OnLayerUpdated.
            _layerSelectors[0].SetActive(_preview.background);
            _layerSelectors[1].SetActive(_preview.middle);
            _layerSelectors[2].SetActive(_preview.foreground);
        }

        public string GetCurrentImage()
        {
            return string.Format("{0}.{1}.{2}", _preview.background, _preview.middle, _preview.foreground);
        }

        private void OnLayerUpdated()
        {
            _preview.SetData("group", _layerSelectors[0].active, _layerSelectors[1].active, _layerSelectors[2].active);
        }
    }
}
