/*
 * Runs a full-screen fade on one image, either clear to black to clear or starting at black, and
 * calls an optional callback at the moment the screen is fully black. The object stays active
 * while the coroutine runs and then deactivates itself, and StartAnimation ignores calls while it
 * is active, so only one fade runs at a time.
 */
namespace scene.ui {
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;
	
	public class ScreenFader : MonoBehaviour {
		
		/// <summary>
		/// Progress units per second, so each half of a fade takes 1 / 1.8 ≈ 0.56 s.
		/// </summary>
		public const float FADE_SPEED = 1.8f;
		
		public Image background;
		
		public delegate void BlackFinishedDelegate();
		
		private IEnumerator AnimateClearBlackClear(BlackFinishedDelegate blackFinishedDelegate) {
			background.color = Color.clear;
			var fadeToBlackFinished = false;
			var progress = 0f;
			
			// Color.Lerp clamps its factor to 1, so once progress passes 1 the color becomes
			// exactly clear and the loop ends.
			while (!fadeToBlackFinished || background.color != Color.clear) {
				progress += FADE_SPEED * Time.deltaTime;
				
				if (!fadeToBlackFinished) {
					background.color = Color.Lerp(Color.clear, Color.black, progress);
					
					if (progress >= 1) {
						fadeToBlackFinished = true;
						// Resetting progress makes the fade-out start from full black after the
						// callback and a 0.1 s hold.
						progress = 0;
						if (blackFinishedDelegate != null) {
							blackFinishedDelegate();
						}
						yield return new WaitForSeconds(0.1f);
					}
				}
				else {
					background.color = Color.Lerp(Color.black, Color.clear, progress);
				}
				
				yield return null;
			}
			
			gameObject.SetActive(false);
		}
		
		private IEnumerator AnimateBlackClear(BlackFinishedDelegate blackFinishedDelegate) {
			background.color = Color.black;
			var progress = 0f;
			
			// The callback runs before the first frame of the fade, while the screen is already
			// black.
			if (blackFinishedDelegate != null) {
				blackFinishedDelegate();
			}
			
			while (background.color != Color.clear) {
				progress += FADE_SPEED * Time.deltaTime;
				background.color = Color.Lerp(Color.black, Color.clear, progress);
				yield return null;
			}
			
			gameObject.SetActive(false);
		}
		
		public void StartAnimation(BlackFinishedDelegate blackFinishedDelegate = null, bool skipBlackFade = false) {
			if (gameObject.activeSelf) {
				return;
			}
			
			gameObject.SetActive(true);
			
			if (skipBlackFade) {
				StartCoroutine(AnimateBlackClear(blackFinishedDelegate));
			}
			else {
				StartCoroutine(AnimateClearBlackClear(blackFinishedDelegate));
			}
		}
	}
}
