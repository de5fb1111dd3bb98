/*
 * Steps through the images available for one logo layer, named by _layerName, and shows the
 * current one. The index runs from 1 up to a per-layer limit and wraps at both ends. ShowNext and
 * ShowPrev notify listeners through onValueChanged, while SetActive does not. The sprite is looked
 * up in the "groupBuilder" logos once resources load, and the title is set once the UI controller
 * is initialized.
 */
using System.Collections.Generic;
using drataVio.models;
using scene;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class LogoLayerSelector : MonoBehaviour 
    {
        public delegate void ValueChanged();

        public Text _textTitle;
        public Image _imgLogo;

        public string _layerName;

        public ValueChanged onValueChanged;

        /// <summary>
        /// Highest index for each layer; _layerName must be one of these keys, since the dictionary
        /// indexer throws KeyNotFoundException for any other name.
        /// </summary>
        private readonly Dictionary<string, int> _limits = new Dictionary<string, int>() 
        { 
            {"background", 20 }, 
            {"middle", 8}, 
            {"foreground", 8} 
        };

        private int _active = 1;
        public int active
        {
            get { return _active; }
        }

        void OnEnable()
        {
            UiController.InitializedEvent += () =>
                {
                    _textTitle.text = Models.i18n.Get(string.Format("group.logo.{0}", _layerName));            
                    Refresh();
                };
        }

        private void Refresh()
        {
            ResourceHolder.LoadResourceEvent += (resources =>
            {                
                Sprite image;
                if (resources.logos["groupBuilder"][_layerName].TryGetValue(_active, out image))
                {
                    _imgLogo.sprite = image;
                }    
            });
            
        }

        public void SetActive(int activeLogo)
        {
            // Out-of-range values wrap rather than clamp: for the middle layer, 9 becomes 1 and 0
            // becomes 8.
            if (activeLogo > _limits[_layerName])
            {
                activeLogo = 1;
            }
            else if (activeLogo < 1)
            {
                activeLogo = _limits[_layerName];
            }

            _active = activeLogo;
            Refresh();
        }

        public void ShowNext()
        {
            _active++;
            if (_active > _limits[_layerName])
            {
                _active = 1;
            }
            Refresh();
            // A listener must be attached before the buttons are used; LogoBuilderPage attaches
            // one in Awake.
            onValueChanged();
        }

        public void ShowPrev()
        {
            _active--;
            if (_active < 1)
            {
                _active = _limits[_layerName];
            }
            Refresh();
            onValueChanged();
        }

    }
}
