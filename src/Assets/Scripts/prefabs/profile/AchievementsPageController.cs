/*
 * Profile page that lists user-class achievements under three summary bars. The first RefreshUser
 * builds the list once and hands it to the scroller. Every refresh recomputes the bars and rebinds
 * the rows. Opening the page for one's own user while there are unread achievements runs
 * MarkAchievementsRead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using drataVio.core;
using System.Linq;
using prefabs.profile;
using drataVio.i18n;
using drataVio.models;
using drataVio.models.profiles;

namespace prefabs.profile {
    public class AchievementsPageController : MonoBehaviour, IProfilePage {
		public AchievementScroller acvScroller;
		public Slider progressAcv;
		public Text progressAcvText;
		public Slider progressStages;
		public Text progressStagesText;
		public Slider progressScore;
		public Text progressScoreText;

		/// <summary>
		/// Set by Init, so the ordering is computed only on the first refresh and later refreshes
		/// reuse it.
		/// </summary>
		private bool _initialized = false;

		public ProfilePagesController _parent;

		void OnEnable() {
			if (_parent.user.IsMyUser() && Models.user.numUnreadAchievements > 0)
				new drataVio.core.actions.MarkAchievementsRead().Run();
		}
		
		public void RefreshUser() {
			if (!_initialized)
				Init();

			RefreshProgressSummary(Models.user.achievements);
			acvScroller.Refresh();
		}

		public void RefreshGroup() {}
		
		public void BackToProfile() {
			_parent.ShowProfile(null);
		}

		private void Init() {
			var data = new List<Constants.Achievement>();

			foreach(var acvID in GetSortedAchievementIDs()) {
				var acv = Models.con.achievements[acvID];

				// IDs of other classes can come from the user's records in the sorted list and are
				// dropped here.
				if (acv.clazz != "user")
					continue;

				data.Add(acv);
			}
			
			acvScroller.SetData(data);
			
			_initialized = true;
		}

		/// <summary>
		/// Running value and total pair; GetProgress returns a percentage, so 3 of 12 gives 25.
		/// </summary>
		struct AcvProgress {
			public float value;
			public float total;
			public float GetProgress() {
				return value / total * 100;
			}
		}

		private void RefreshProgressSummary(Dictionary<int, User.UserAchievement> userAchievements) {
			AcvProgress acvCount = new AcvProgress();
			AcvProgress acvStageCount = new AcvProgress();
			AcvProgress acvScoreCount = new AcvProgress();

            foreach (var acv in Models.con.achievements.Values) {
                if (acv.clazz != "user")
                    continue;

				acvCount.total += 1;
				// Totals count every stage and the last stage's score. A user adds the stage
				// number reached and that stage's score, so 4 stages add 4 to the total and a user
				// at stage 2 adds 2.
				acvStageCount.total += acv.stages.Count;
				acvScoreCount.total += acv.GetScore(acv.stages.Count - 1);

				var userAcv = acv.GetUserAchievement();
				if (userAcv != null) {
					// An achievement counts as done only when it has a completion date.
					if (userAcv.dtDone != null)
						acvCount.value += 1;
					acvStageCount.value += userAcv.stage;
					acvScoreCount.value += acv.GetScore(userAcv.stage);
				}
            }
			
			progressAcv.value = acvCount.GetProgress();
			progressAcvText.text = string.Format("{0}: {1} / {2}", Models.i18n.Get("acvAchievements"), acvCount.value, acvCount.total);

			progressStages.value = acvStageCount.GetProgress();
			progressStagesText.text = string.Format("{0}: {1} / {2}", Models.i18n.Get("acvStages"), acvStageCount.value, acvStageCount.total);

			progressScore.value = acvScoreCount.GetProgress();
			progressScoreText.text = string.Format("{0}: {1} / {2}", Models.i18n.Get("acvScore"), acvScoreCount.value, acvScoreCount.total);
		}
		
		private List<int> GetSortedAchievementIDs() {
			// The user's recorded achievements come first. Descending order on a nullable date
			// puts newer completions first and undated records last, because null sorts lowest,
			// and ties fall back to ID.
			var acvIDsWithDate = Models.user.achievements.Values
				.OrderByDescending(e => e.dtDone)
				.ThenBy(e => e.acvID)
				.Select(e => e.acvID)
				.ToList<int>();
			
			// Configured user achievements that have no record follow in the dictionary's
			// enumeration order.
			var acvIDsWithoutDate = Models.con.achievements.Values
				.Where(a => a.clazz == "user")
				.Where(a => !Models.user.achievements.ContainsKey(a.acvID))
				.Select(e => e.acvID);

			acvIDsWithDate.AddRange(acvIDsWithoutDate);
			
			return acvIDsWithDate;
		}
	}
}
