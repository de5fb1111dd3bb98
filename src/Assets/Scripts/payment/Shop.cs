/*
 * Controls the shop window: its visibility, its open and close animations, and which tab and page
 * are shown. SlideIn and SlideOut start matching animator states on the shop and on its pages,
 * tabs and borders children. Animation events then call MaybeHide. ShowPage activates the shop,
 * colors the tab whose tag matches as active and shows only the page with that tag.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using drataVio.core.actions;

namespace prefabs {
    public class Shop : MonoBehaviour {
        public Transform tabs;
        public Transform pages;
        public Transform borders;

        /// <summary>
        /// An active tab uses this one color for normal, highlighted and pressed, so it gives no
        /// hover or press feedback. Inactive tabs use the other three colors.
        /// </summary>
        private static readonly UnityEngine.Color ACTIVE_BG_COLOR = new Color32(40, 80, 100, 255);
        private static readonly UnityEngine.Color INACTIVE_BG_COLOR = new Color32(42, 41, 39, 255);
        private static readonly UnityEngine.Color HIGHLIGHT_BG_COLOR = new Color32(126, 126, 126, 255);
        private static readonly UnityEngine.Color PRESSED_BG_COLOR = new Color32(100, 199, 244, 255);

        public void Show() {
            gameObject.SetActive(true);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }

        public bool IsActive() {
            return gameObject.activeSelf;
        }

	// Called from animation events. Keeps the shop active only while the fade-in state is playing.
	public void MaybeHide(UnityEngine.AnimationEvent e) {
	    this.gameObject.SetActive(e.animatorStateInfo.IsName("ShopFadeIn"));
	}

        public void SlideIn() {
            // The shop and its pages, tabs and borders transforms each need an Animator, or
            // GetComponent returns null and Play throws.
            var shopAnimator = GetComponent<Animator>();
            shopAnimator.Play("ShopFadeIn");
            var pagesAnimation = pages.GetComponent<Animator>();
            pagesAnimation.Play("ShopSlideIn");

            var tabsAnimation = tabs.GetComponent<Animator>();
            tabsAnimation.Play("ShopTabsSlideIn");

            var bordersAnimation = borders.GetComponent<Animator>();
            bordersAnimation.Play("ShopBordersSlideIn");
        }

        public void SlideOut() {
            // Only closing plays a sound.
            scene.audio.Sound.WINDOW_CLOSE.Play();
            var shopAnimator = GetComponent<Animator>();
            shopAnimator.Play("ShopFadeOut");
            var pagesAnimation = pages.GetComponent<Animator>();
            pagesAnimation.Play("ShopSlideOut");

            var tabsAnimation = tabs.GetComponent<Animator>();
            tabsAnimation.Play("ShopTabsSlideOut");

            var bordersAnimation = borders.GetComponent<Animator>();
            bordersAnimation.Play("ShopBordersSlideOut");
        }

	    /// <summary>
	    /// Shows the shop, highlights the tab with the given tag and activates only the page with that tag.
	    /// </summary>
	    /// <param name="pageTag">Tag of the tab and page to show.</param>
	    public void ShowPage(string pageTag) {
		    this.Show();
		    foreach (Transform tab in this.tabs) {
			    Button button = tab.GetComponent<Button>();
			    // ColorBlock is a struct, so the edited copy must be assigned back to
			    // button.colors to take effect.
			    ColorBlock colors = button.colors;
				if (tab.CompareTag(pageTag)) {
					colors.normalColor = ACTIVE_BG_COLOR;
					colors.highlightedColor = ACTIVE_BG_COLOR;
					colors.pressedColor = ACTIVE_BG_COLOR;
				} else {
					colors.normalColor = INACTIVE_BG_COLOR;
					colors.highlightedColor = HIGHLIGHT_BG_COLOR;
					colors.pressedColor = PRESSED_BG_COLOR;
				}
			    button.colors = colors;
		    }

		    // Pages are matched by the same tag, so one tag drives both the tab highlight and the
		    // visible page.
		    foreach (Transform page in pages) {
			    page.gameObject.SetActive(page.CompareTag(pageTag));
		    }
        }
    }
}
