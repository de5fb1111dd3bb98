/*
 * Shows achievements in pairs on a two-card row. The right card is hidden when there is no second
 * achievement, as for the last row of an odd-length list.
 */
using UnityEngine.EventSystems;
using prefabs.profile;
using drataVio.models;

namespace prefabs.profile {
	public class AchievementRowEntity : UIBehaviour {
		public AchievementEntity left;
		public AchievementEntity right;

		public void SetData(Constants.Achievement acvLeft, Constants.Achievement acvRight) {
			this.left.SetData(acvLeft);

			if (acvRight == null)
				this.right.gameObject.SetActive(false);
			else {
				this.right.gameObject.SetActive(true);
				this.right.SetData(acvRight);
			}
		}
	}
}
