using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    /// <summary>
    /// The button of one tab of a PageCollection: a click shows its tab; the shown tab's button is not clickable.
    /// </summary>
    public class TabButton : MonoBehaviour
    {
        public Image icon;
        public Button button;

        private PageCollection.Tab _tab;

        /// <summary>
        /// The listener is added in code, so an extra onClick entry in the inspector would call
        /// OnTabClick twice.
        /// </summary>
        private void Awake()
        {
            button.onClick.AddListener(OnClick);
        }

        /// <summary>
        /// Must be called before the first click, since OnClick calls the stored tab.
        /// </summary>
        public void RegisterTarget(PageCollection.Tab tab)
        {
            _tab = tab;
        }

        public void SetActive(bool active)
        {
            button.interactable = !active;
        }

        public void OnClick()
        {
            _tab.OnTabClick();
        }
    }
}
