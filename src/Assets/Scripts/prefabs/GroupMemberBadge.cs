/*
 * Colours a member badge from a group image string and shows a translated rank label. SetColor
 * reads numbers that are one-based indices into colors.
 */
using UnityEngine;
using UnityEngine.UI;

namespace prefabs {
	public class GroupMemberBadge : MonoBehaviour {
		public Text txtRank;
		public Image bgImage;
		public Image frameImage;
		public Color[] colors;
		public GroupMemberBadge(){}
		public void SetColor(string groupImage){
			string[] parts = groupImage.Split('.');
			// Any string that does not have exactly three parts leaves the colours as they were.
			// For example, "4.2.5" sets the text and frame to colors[4] and the background to
			// colors[1]; the first part is not used.
			if(parts.Length == 3){
				int index = int.Parse(parts[2])-1;
				this.txtRank.color = this.colors[index];
				this.frameImage.color = this.colors[index];
				index = int.Parse(parts[1])-1;
				this.bgImage.color = this.colors[index];
			}
		}
		public void SetRank(int rank){
			this.txtRank.text = drataVio.models.Models.i18n.Get(string.Format("group.rank.{0}",rank));
		}
	}
}
