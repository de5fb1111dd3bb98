/*
 * Fills one achievement card from a configured achievement and the user's record for it, if there
 * is one. Without a record, the card shows stage 0 and is drawn at quarter opacity. With a record,
 * it shows the completion date, stage description, score, reward and progress. A reward of zero or
 * less hides the reward container.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using drataVio.i18n;
using drataVio.core;
using scene;
using drataVio.models;

namespace prefabs.profile {
	public class AchievementEntity : UIBehaviour {
		/// <summary>
		/// Display modes passed to SetDisplayMode; only the locked mode changes how the card looks.
		/// </summary>
		private const int ACV_LOCKED = 0;
		private const int ACV_UNLOCKED = 1;

		public GameObject _content;
		public Image _imgAchievement;
		public Text _textTitle;
		public Text _textDate;
		public Text _textDescription;
		public GameObject _rewardContainer;
		public Image _imgReward;
		public Text _textRewardVal;
		public Text _textRewardScore;

		public Slider _progress;
		public Text _textProgress;

		public void SetData(Constants.Achievement conAcv) {
			var userAcv = conAcv.GetUserAchievement();

			this._textTitle.text = conAcv.GetTitle();

			conAcv.GetIcon((sprite) => {
				this._imgAchievement.sprite = sprite;
			});

			int reward;

			if (userAcv != null) {
				// Uses the short date pattern in local time, or stays blank while the stage is not
				// done.
				this._textDate.text = userAcv.dtDone.HasValue ?
											string.Format("{0:d}", userAcv.dtDone.Value.ToLocalTime()) :
											string.Empty;
				this._textRewardScore.text = conAcv.GetScoreText(userAcv.stage);
				reward = conAcv.GetReward(userAcv.stage);

				// A done record with both progress and required at zero is shown as complete: the
				// description for the next stage index, a full bar, and the threshold at the
				// current stage index.
				if (userAcv.dtDone.HasValue && userAcv.progress == 0 && userAcv.required == 0) {
					this._textDescription.text = conAcv.GetDescription(userAcv.stage + 1);
					this._progress.value = 100;
					this._textProgress.text = conAcv.stages[userAcv.stage].ToString("N0");
				}
				else {
					this._textDescription.text = conAcv.GetDescription(userAcv.stage);
					// The bar measures from the stage offset. With offset 100, progress 150 and
					// required 200, that is 50 of 100, a 50% bar, while the text still shows the
					// raw 150 / 200.
					var progress = userAcv.progress - userAcv.offset;
					var required = userAcv.required - userAcv.offset;
					this._progress.value = (float)progress / required * 100;
					this._textProgress.text = string.Format("{0} / {1}", userAcv.progress.ToString("N0"), userAcv.required.ToString("N0"));
				}
			}
			else { // Locked achievement
				this._textDate.text = string.Empty;
				this._textDescription.text = conAcv.GetDescription(0);
				this._textRewardScore.text = conAcv.GetScoreText(0);
				reward = conAcv.GetReward(0);
				this._progress.value = 0;
				this._textProgress.text = string.Format("{0} / {1}", 0, conAcv.stages[0]);
			}

			if (reward > 0) {
				this._textRewardVal.text = reward.ToString();
				this._rewardContainer.gameObject.SetActive(true);
			}
			else {
				this._rewardContainer.gameObject.SetActive(false);
			}

			this.SetDisplayMode(userAcv != null ? AchievementEntity.ACV_UNLOCKED : AchievementEntity.ACV_LOCKED);
		}
		
		public void SetActive(bool active) {
			this._content.SetActive(active);
		}
		
		/// <summary>
		/// Needs a CanvasGroup on the same object.
		/// </summary>
		private void SetDisplayMode(int displayMode) {
			CanvasGroup canvasGroup = this.GetComponent<CanvasGroup>();
			bool locked = displayMode == AchievementEntity.ACV_LOCKED;
			canvasGroup.alpha = locked ? 0.25f : 1.0f;
		}
	}
}
