/*
 * Shows one member's row in a group war list: the logo, name, rank icon and translated rank name,
 * followed by either the score or a greyed-out look. Members with zero or negative points get the
 * shadow, grey text and an empty score.
 */
using drataVio.core.actions;
using drataVio.models;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs {
	public class GroupWarInfoMemberStatsEntry : MonoBehaviour {
		public GameObject shadow;
		public Color greyoutColor;
		public Color normalColor;
		public Color lightGrey;
		public Logo logo;
		public Text memberName;
		public Image rankIcon;
		public Text rankName;
		public Text score;

		public void SetData(GetGroupWarInfo.GroupWarMemberStats stats){
			this.logo.SetData (stats.profile, false);
			this.memberName.text = stats.profile.name;
			this.rankIcon.sprite = Models.con.GetRankSprite (stats.profile.rank);
			this.rankName.text = Models.i18n.Get ("rank_" + stats.profile.rank);
			// Both branches set the shadow and the colours, so a reused entry does not keep the
			// look of the member it showed before.
			if (stats.points > 0) {
				this.shadow.SetActive (false);
				this.memberName.color = this.normalColor;
				this.rankName.color = this.lightGrey;
				this.score.text = stats.points.ToString ("N0");
			} else {
				this.GreyOut ();
			}
		}
		private void GreyOut(){
			this.shadow.SetActive (true);
			this.memberName.color = this.greyoutColor;
			this.rankName.color = this.greyoutColor;
			this.score.text = string.Empty;
		}
	}
}
