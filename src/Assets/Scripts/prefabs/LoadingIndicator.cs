/*
 * Counts outstanding app requests and shows the loading animation only when a request lasts longer
 * than 0.3 seconds.
 */
using System.Collections;
using UnityEngine;

using drataVio;
using drataVio.models;

namespace prefabs
{
	public class LoadingIndicator : MonoBehaviour
	{
		public GameObject _animation;

		private int _views;
		private Coroutine _delayedShowActive;

		private void Awake()
		{
			App.OnStartRequest += Show;
			App.OnEndRequest += Hide;
		}

		public void Show()
		{
			_views++;

			if (_views > 0 && _delayedShowActive == null) {
				_delayedShowActive = StartCoroutine(DelayedShow());
			}
		}

		private IEnumerator DelayedShow()
		{
			yield return new WaitForSeconds(.3f);
			_animation.SetActive(true);
			_delayedShowActive = null;
		}

		public void Hide()
		{
			_views--;

			// Only the last matching Hide clears it: Show, Show, Hide leaves one request pending
			// and the animation on. Reaching zero also cancels a pending delayed show.
			if (_views == 0) {
				if (_delayedShowActive != null) {
					StopCoroutine(_delayedShowActive);
					_delayedShowActive = null;
				}
				_animation.SetActive(false);
			}
		}
	}
}
