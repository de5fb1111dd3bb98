/*
 * Controls the build overlay, where tabs and pages are matched by tag. ShowPage highlights the tab
 * and enables the page whose tag equals the requested one. Slide animations play on the root and
 * its three child groups. MaybeHide, used as an animation event, deactivates the object unless the
 * event came from the fade-in state, and every enable resets the view to the strategic page.
 */
using UnityEngine;
using UnityEngine.UI;
using scene.audio;

namespace prefabs
{
	public class Build : MonoBehaviour
	{
		public Transform tabs;
		public Transform pages;
		public Transform borders;

		private static readonly Color ACTIVE_BG_COLOR = new Color32(40, 80, 100, 255);
		private static readonly Color INACTIVE_BG_COLOR = new Color32(42, 41, 39, 255);
		private static readonly Color HIGHLIGHT_BG_COLOR = new Color32(126, 126, 126, 255);
		private static readonly Color PRESSED_BG_COLOR = new Color32(100, 199, 244, 255);

		void OnEnable()
		{
			ShowPage("build_strategic");
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public bool IsActive()
		{
			return gameObject.activeSelf;
		}

		/// <summary>
		/// Keeps the overlay active only during BuildFadeIn, so the same event at the end of a
		/// fade-out hides it.
		/// </summary>
		public void MaybeHide(AnimationEvent e)
		{
			gameObject.SetActive(e.animatorStateInfo.IsName("BuildFadeIn"));
		}

		public void SlideIn()
		{
			Animator animator = GetComponent<Animator>();
			animator.Play("BuildFadeIn");

			animator = pages.GetComponent<Animator>();
			animator.Play("BuildSlideIn");

			animator = tabs.GetComponent<Animator>();
			animator.Play("BuildTabsSlideIn");

			animator = borders.GetComponent<Animator>();
			animator.Play("BuildBordersSlideIn");
		}

		public void SlideOut()
		{
			Sound.WINDOW_CLOSE.Play();

			Animator animator = GetComponent<Animator>();
			animator.Play("BuildFadeOut");

			animator = pages.GetComponent<Animator>();
			animator.Play("BuildSlideOut");

			animator = tabs.GetComponent<Animator>();
			animator.Play("BuildTabsSlideOut");

			animator = borders.GetComponent<Animator>();
			animator.Play("BuildBordersSlideOut");
		}

		public void ShowPage(string pageTag)
		{
			// If the overlay was inactive, Show triggers OnEnable, which shows the strategic page
			// first; the loops below then apply the requested tag, so that tag is what stays
			// visible.
			Show();
			foreach(Transform t in tabs)
			{
				Button button = t.GetComponent<Button>();
				ColorBlock colors = button.colors;

				if(t.CompareTag(pageTag))
				{
					colors.normalColor = ACTIVE_BG_COLOR;
					colors.highlightedColor = ACTIVE_BG_COLOR;
					colors.pressedColor = ACTIVE_BG_COLOR;
				}
				else
				{
					colors.normalColor = INACTIVE_BG_COLOR;
					colors.highlightedColor = HIGHLIGHT_BG_COLOR;
					colors.pressedColor = PRESSED_BG_COLOR;
				}
				button.colors = colors;
			}

			foreach(Transform t in pages)
			{
				t.gameObject.SetActive(t.CompareTag(pageTag));
			}
		}
	}
}
