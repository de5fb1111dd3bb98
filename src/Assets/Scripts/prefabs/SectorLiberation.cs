/*
 * Fills the screen shown after a map is cleared, and plays the victory sound on enable. From a
 * ClearMapEvent it sets the region name, duration, battle, kill and loss counts, a medal image and
 * the reward entries. Each reward entry is a child of rewardContainer that carries a type key, and
 * LiberationRewardItem hides itself when its amount is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.models;
using drataVio.core;
using drataVio.i18n;
using drataVio.core.serverEvent;
using scene;
using scene.ui;
using scene.audio;

namespace prefabs {
	public class LiberationRewardItem : MonoBehaviour {
		public Text amount;
		public string type;

		public void Init(int newAmount) {
			if (newAmount == 0) {
				this.gameObject.SetActive(false);
				return;
			}

			amount.text = newAmount.ToString("N0");
			this.gameObject.SetActive(true);
		}
	}

	public class SectorLiberation : FullscreenWindow {
		public Image _imgMedal;
		public Text _txtRegionName;
		public Text _txtTime;
		public Text _txtBattles;
		public Text _txtKilled;
		public Text _txtLost;

		public Transform rewardContainer;

		void OnEnable() {
			Sound.VICTORY.Play();
		}

		public void OnClearMapEvent(ClearMapEvent e) {
			// Iterations are 1-based and wrap per map. If ITERATIONS_PER_MAP were 3, iteration 4
			// would give 0 here and image and region key 1.
			var mapIteration = (e.townMapStats.iteration - 1) % Map.ITERATIONS_PER_MAP;

			// The medal is set inside a ResourceHolder load handler. If the key has no image, the
			// sprite already shown stays.
			ResourceHolder.LoadResourceEvent += delegate (ResourceHolder resources) {
				Sprite sprite;
				if (resources.mapImagesNamed.TryGetValue(mapIteration + 1, out sprite))
					_imgMedal.sprite = sprite;
			};

			_txtRegionName.text = Models.map.GetRegionName(mapIteration + 1);
			_txtTime.text = Models.i18n.Get("liberation.time", new object[] { "time", Utilities.FormatTime(e.townMapStats.duration) });
			_txtBattles.text = Models.i18n.Get("liberation.battles", new object[] { "battles", e.townMapStats.ops.ToString("N0") });
			_txtKilled.text = Models.i18n.Get("liberation.killed", new object[] { "killed", e.townMapStats.killed.ToString("N0") });
			_txtLost.text = Models.i18n.Get("liberation.lost", new object[] { "lost", e.townMapStats.lost.ToString("N0") });

			foreach (Transform reward in rewardContainer) {
				var rewardItem = reward.GetComponent<LiberationRewardItem>();
				// The rankPoints entry reads its own field. Every other type looks in the rewards
				// dictionary and falls back to 0, which hides the entry.
				if (rewardItem.type == "rankPoints")
					rewardItem.Init(e.townMapStats.rankPoints);
				else
					rewardItem.Init(e.townMapStats.rewards.ContainsKey(rewardItem.type) ? e.townMapStats.rewards[rewardItem.type] : 0);
			}
		}
	}
}
