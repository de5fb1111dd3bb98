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
			string[] array = groupImage.Split('.');
			if(array.Length == 3){
				int index = int.Parse(array[2])-1;
				this.txtRank.color = this.colors[index];
				this.frameImage.color = this.colors[index];
				index = int.Parse(array[1])-1;
				this.bgImage.color = this.colors[index];
			}
		}
		public void SetRank(int rank){
			this.txtRank.text = drataVio.models.Models.i18n.Get(string.Format("group.rank.{0}",rank));
		}
	}
}
