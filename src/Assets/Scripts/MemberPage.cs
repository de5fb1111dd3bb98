/*
 * Shows one group member's profile, rank and war statistics, and lets the viewer change that
 * member's rank, remove them, or leave the group. SetData stores the member and redraws the page.
 * While the page is enabled it listens to Group.Changed, and when the new group still holds the
 * same user ID it swaps in the fresh member record and redraws. Refresh fills the labels and calls
 * RefreshRankControls, which sets the toggles from the member's current rank; OnToggleSelect and
 * SaveRank then read the selected toggle. SetData has to run before a group change arrives,
 * because the handler reads the stored member's ID.
 */
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.profiles;
using prefabs;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MemberPage : MonoBehaviour {
	public Text groupName;
	public Logo memberIcon;
	public Image memberRank;
	public Image memberStatusIcon;
	public Text memberName;
	public Text memberSince;
	public GroupMemberBadge memberBadge;
	public List<RankToggle> rankToggles;
	public Button saveButton;
	public Button removeButton;
	public Text removeText;
	public Text offensiveUnits;
	public Text defensiveUnits;
	public Text lastOnline;
	public Text gwTotal;
	public Text gwSectors;
	public Text gwMvp;
	public Text gwDangerous;
	public Text gwActive;
	
	private Group.Member _member = null;

	public void SetData(Group.Member member){
		this._member = member;
		this.Refresh();
	}
	void OnEnable(){
		Group.Changed += this.OnGroupChanged;
	}
	void OnDisable(){
		Group.Changed -= this.OnGroupChanged;
	}
	/// <summary>
	/// Returns early when the user has no group. If the member is no longer in the group, the page
	/// keeps showing the last record it had.
	/// </summary>
	private void OnGroupChanged(object sender, ChangedArgs<Group> e) {
		if(!Models.user.hasGroup){
			return;
		}
		Group.Member member;
		if(e.Now.members.TryGetValue(this._member.userID, out member)){
			this._member = member;
			this.Refresh();
		}
	}
	private void Refresh(){
		this.groupName.text = GroupHelpers.GroupText(Models.group);
		this.memberName.text = this._member.name;
		this.memberIcon.SetData(this._member,true);
		this.memberRank.sprite = UserHelpers.RankIcon(this._member);
		// The join date is read through .Value, so the member must carry one. The "d" format gives
		// the short date of the current culture.
		this.memberSince.text = Models.i18n.Get("group.member.since","since", this._member.dtJoin.Value.ToLocalTime().ToString("d"));

		this.memberBadge.SetRank(this._member.groupRank);
		this.memberBadge.SetColor(Models.group.image);

		this.RefreshRankControls ();

		// The button is shown for the viewer's own entry, where it means leave, or when the viewer
		// holds EDIT_MEMBER and the viewer's rank value is not above the member's. For example, a
		// viewer at rank 2 sees it for a member at rank 3 but not for one at rank 1.
		this.removeButton.SetActive (UserHelpers.IsMyUser(_member) || (Models.group.HasUserRight (Group.Rights.EDIT_MEMBER) && Models.user.groupRank <= this._member.groupRank));
		this.removeText.text = UserHelpers.IsMyUser(this._member) ? Models.i18n.Get("group.leave.title") : Models.i18n.Get("removeMember");
		// Index 0 of groupMemberStatusIcons is used for online members and index 1 for offline
		// ones.
		int index = this._member.online ? 0 : 1;
		this.memberStatusIcon.sprite = Models.con.groupMemberStatusIcons [index];
		this.offensiveUnits.text = this._member.stats.offensiveUnits.ToString ("N0");
		this.defensiveUnits.text = this._member.stats.defensiveUnits.ToString ("N0");
		if (this._member.online) {
			this.lastOnline.text = Models.i18n.Get ("group.member.stats.onlineNow");
		} else if (this._member.stats.lastOnline.HasValue) {
			this.lastOnline.text = Utilities.GetNaturalTime (this._member.stats.lastOnline.Value.ToLocalTime ());
		} else {
			this.lastOnline.text = Models.i18n.Get ("group.member.stats.onlineError");
		}
		this.gwTotal.text = this._member.stats.numWars.ToString ("N0");
		this.gwSectors.text = this._member.stats.numSectors.ToString ("N0");
		this.gwMvp.text = this._member.stats.numBest.ToString ("N0");
		this.gwDangerous.text = this._member.stats.numDangerous.ToString ("N0");
		this.gwActive.text = this._member.stats.numActive.ToString ("N0");
	}
	public void RemoveMember(){
		if(UserHelpers.IsMyUser(_member)){
			Dialog.Show(Models.i18n.Get("group.leave.title"), 
			            this._member.boss ? Models.i18n.Get("group.leaveBoss.text") : Models.i18n.Get("group.leave.text"),
			            Models.i18n.Get("yes"),
			            (dialog) => {
							// The overlay is hidden only after LeaveGroup reports back, but the
							// dialog slides out at once.
							new LeaveGroup().Run((_)=>{
								scene.ui.UiController.overlay.HideFullscreen();
							});
							dialog.SlideOut();
			            }, 
			            Models.i18n.Get("no"));
		} else {
			Dialog.Show(Models.i18n.Get("group.dismissMember.title"), 
			            Models.i18n.Get("group.dismissMember.text","name", this._member.name), 
			            Models.i18n.Get("yes"), 
			            (dialog)=>{
							// No completion callback is used here, so the overlay closes without
							// waiting for the removal.
							new RemoveMember(this._member.userID).Run();
							scene.ui.UiController.overlay.HideFullscreen();
							dialog.SlideOut();
			            },
			            Models.i18n.Get("no"));
		}
	}
	private void RefreshRankControls(){
		// Editing needs the EDIT_MEMBER right, a member whose rank value is at least the viewer's,
		// and more than one member. Each toggle is enabled only for ranks not below the viewer's
		// own. For example, a viewer at rank 2 can pick 2 or 3 but not 1.
		bool canEdit = Models.group.HasUserRight (Group.Rights.EDIT_MEMBER) && this._member.groupRank >= Models.user.groupRank && Models.group.numMembers > 1;
		foreach (RankToggle it in this.rankToggles) {
			it.isOn = it.rank == this._member.groupRank;
			it.interactable = canEdit && it.rank >= Models.user.groupRank;
		}
		this.saveButton.SetActive (canEdit);
		// Keeps the save button state in step with the toggles that were just set.
		this.OnToggleSelect ();
	}
	public void OnToggleSelect(){
		// Save can only be pressed when the selected rank differs from the member's current rank.
		this.saveButton.interactable = !(this.GetSelectedRank () == this._member.groupRank);
	}
	private int GetSelectedRank(){
		foreach (RankToggle it in this.rankToggles) {
			if(it.isOn){
				return it.rank;
			}
		}
		// Returns 0 when no toggle is on, and SaveRank treats 0 as no selection.
		return 0;
	}
	public void SaveRank(){
		int rank = this.GetSelectedRank ();
		if (rank > 0 && rank != this._member.groupRank) {
			new ChangeMemberRank(this._member.userID,rank).Run();
		}
	}
}
