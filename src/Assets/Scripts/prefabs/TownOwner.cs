/*
 * Fills the town-owner panel each time it is enabled: the owner's logo, name, group text and
 * localized rank when the town has an owner, or a hidden logo and the localized "exitTown" text
 * otherwise.
 */
using UnityEngine;
using drataVio.models.profiles;
using drataVio.core;
using drataVio.models;
using UnityEngine.UI;
using scene;


namespace prefabs{
	public class TownOwner : MonoBehaviour {

		public Logo logo;
		public Text username;
		public Text groupName;
		public Text groupRank;
		
		public TownOwner(){
		}
		
		void OnEnable(){
			IUserProfileable owner = GameController.instance.town.GetOwner();
			if(owner != null){
				SetData(owner);
			}else{
				SetEmpty();
			}
		}

		void SetData(IUserProfileable profile) {
			logo.SetActive(true);
			logo.SetData(profile, true);

			username.text = profile.name;
			// Without a group, both group fields are blanked instead of reading group data.
			groupName.text = (profile.group == null ) ? string.Empty : GroupHelpers.GroupText(profile.group);
			groupRank.text = (profile.group == null ) ? string.Empty : Models.i18n.Get("group.rank." + profile.groupRank);
		}

		void SetEmpty () {
			logo.SetActive(false);
			username.text = string.Empty;
			groupName.text = Models.i18n.Get("exitTown");
			groupRank.text = string.Empty;
		}
	}
}
