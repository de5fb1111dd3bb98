/*
 * Updates a rank icon and progress slider from the current user, subscribing to user changes once
 * the UI has initialized.
 */
using UnityEngine;
using UnityEngine.UI;

using scene;
using scene.ui;
using drataVio.models;
using scene.audio;

namespace prefabs
{
	public class RankBar : MonoBehaviour
	{
		public Slider slider;
		public Image image;

		private void OnEnable()
		{
			UiController.InitializedEvent += delegate
			{
				User.Changed += OnUserChanged;
			};
		}

		private void OnDisable()
		{
			User.Changed -= OnUserChanged;
		}

		private void OnUserChanged(object sender, ChangedArgs<User> args)
		{
			User old = args.Old;
			User current = args.Now;
			
			// Skips the redraw unless rank points changed; with no previous user it always
			// redraws.
			if (old != null && old.rankPoints == current.rankPoints) {
				return;
			}

			Refresh();
		}

		private void Refresh()
		{
			User user = Models.user;

			image.sprite = Models.con.GetRankSprite(user.rank);
			slider.value = user.rankProgress;
		}
	}
}
