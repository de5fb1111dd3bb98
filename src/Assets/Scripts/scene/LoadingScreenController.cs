/*
 * Shows a progress bar while the Game scene loads asynchronously, letting the bar creep ahead of
 * real progress but never past 99%. Quality is lowered on low-memory devices. A PlayerPrefs marker
 * that is set during loading lowers quality on the next start if a load never finished.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using scene.ui;

namespace scene
{
	public class LoadingScreenController : MonoBehaviour
	{
		public delegate void LoadingCompletedDelegate();

		private const float MAX_FAKE_PROGRESS = 0.99f;

		public ErrorController errorController;
		public GameObject lowMemoryWarning;
		public Text txtProgress;
		public Slider slider;

		private float _realProgress;

		void Awake()
		{
			// && binds before ||, so quality drops to 0 at 512 MB or less, or at 1 GB or less
			// without ETC2; the warning appears only at 512 MB or less.
			if (!SystemInfo.SupportsTextureFormat(TextureFormat.ETC2_RGBA8) &&
			     SystemInfo.systemMemorySize <= 1 * 1024 ||
			     SystemInfo.systemMemorySize <= 512)
			{
				if (SystemInfo.systemMemorySize <= 512)
				{
					lowMemoryWarning.SetActive(true);
				}
				QualitySettings.SetQualityLevel(0);
			}

			slider.value = 0;
			txtProgress.text = slider.value.ToString("P0");
		}

		void Update()
		{
			if (errorController.IsShowingError())
			{
				txtProgress.text = string.Empty;
			}
			else
			{
				float max = Mathf.Max(_realProgress, slider.value);
				// The bar never moves back and eases toward 1: at 0.5 with deltaTime 0.02 it adds
				// 0.02×0.15, giving 0.503, and it is capped at 0.99.
				float val = Mathf.Min(MAX_FAKE_PROGRESS, max + Time.deltaTime * ((1 - max) * 0.3f));

				slider.value = val;
				txtProgress.text = val.ToString("P0");
			}
		}

		public void StartGame(LoadingCompletedDelegate loadingCompletedDelegate = null)
		{
			// Hosted on App.instance, because LoadSceneAsync replaces this scene and a coroutine
			// stops when its host object is destroyed.
			drataVio.App.instance.StartCoroutine(DoStart(loadingCompletedDelegate));
		}

		private System.Collections.IEnumerator DoStart(LoadingCompletedDelegate loadingCompletedDelegate)
		{
			AsyncOperation asyncOp = SceneManager.LoadSceneAsync("Game");

			if(PlayerPrefs.GetInt("startLoading") > 0)
			{
				QualitySettings.SetQualityLevel(0);
				Debug.Log("reduce quality because of a previous loading issue");
			}
			PlayerPrefs.SetInt("startLoading", 1);
			PlayerPrefs.Save();

			while (!asyncOp.isDone)
			{
				_realProgress = asyncOp.progress;
				yield return null;
			}

			PlayerPrefs.DeleteKey("startLoading");
			PlayerPrefs.Save();

			if (loadingCompletedDelegate != null)
			{
				loadingCompletedDelegate();
			}
		}

		void OnApplicationQuit()
		{
			PlayerPrefs.DeleteKey("startLoading");
			PlayerPrefs.Save();
		}
	}
}
