/*
 * Runs the page for the user's own group. It shows base info, members and applicants, achievements
 * and war statistics. It also offers editing of name and tag, profile text, message of the day,
 * logo, searching state and member ranks, plus deletion of the group. While enabled it listens to
 * Group.Changed and redraws through Refresh, which reads Models.group each time. The save methods
 * trim the input and send a ModifyGroup action only for values that changed, then close their
 * panel.
 */
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.profiles;
using prefabs;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs {
	public class MyGroupPage : MonoBehaviour {
		public Button editLogo;
		public Button editName;
		public Button editProfileText;
		public Button editMotd;
		public Button deleteGroup;

		public Text groupName;
		public Logo groupIcon;
		public Text points;
		public Text memberCount;
		public Text maxMembers;
		public Text profileText;
		public InputField nameEdit;
		public InputField tagEdit;
		public GameObject nameEditContainer;
		public InputField profileEdit;
		public Text motd;
		public InputField motdEdit;
		public GroupWarsPage gwPage;
		public Text gwTotal;
		public Text gwWon;
		public Text gwLost;
		public Text gwRatioText;
		public Image gwRatio;
		public GroupMember memberPrefab;
		public GameObject membersContainer;
		public GameObject motdEditContainer;
		public GameObject searching;
		public Button searchingButton;
		public Image searchingYes;
		public Image searchingNo;
		public LogoBuilderPage logoEditor;
		public MemberPage memberEditor;
		public GroupAchievement acvPrefab;
		public GameObject acvContainer;
		private GOPool<GroupMember> _memberPool = null;
		private GOPool<GroupAchievement> _acvPool = null;

		void OnEnable(){
			Group.Changed += this.OnGroupChanged;
		}
		void OnDisable(){
			Group.Changed -= this.OnGroupChanged;
		}
		private void OnGroupChanged(object sender, ChangedArgs<Group> args) {
			if (!Models.user.hasGroup) return;
			// While this page is open, any group change that carries unread applications marks
			// them as read.
			if (Models.group.numUnreadApplications > 0) {
				new MarkApplicationsRead().Run();
			}
			this.Refresh();
		}
		public void Refresh(){
			// Both pools are created together on the first Refresh, so once the member pool exists
			// the achievement pool does too.
			if (this._memberPool == null) {
				this._memberPool = GOPool.Create(this.memberPrefab);
				this._acvPool = GOPool.Create(this.acvPrefab);
			}

			this.PrepareBaseInfo ();
			this.PrepareMembersAndApplicants ();
			this.PrepareAchievements ();
			this.PrepareGroupWarStats ();
			this.PrepareEditOptions ();
		}
		private void PrepareEditOptions(){
			// The same edit check governs all five edit buttons.
			bool canEdit = GroupHelpers.CanEditGroup (Models.group);
			this.editName.SetActive (canEdit);
			this.editLogo.SetActive (canEdit);
			this.editProfileText.SetActive (canEdit);
			this.editMotd.SetActive (canEdit);
			this.deleteGroup.SetActive (canEdit);
		}
		private void PrepareBaseInfo(){
			this.groupName.text = GroupHelpers.GroupText(Models.group);
			this.points.text = Models.i18n.Get ("group.points", "points", Models.group.rankPoints);
			this.memberCount.text = Models.group.members.Count.ToString ();
			this.maxMembers.text = Group.MAX_MEMBERS.ToString ();
			// An empty profile text shows a centred italic placeholder and clears the edit field.
			if (string.IsNullOrEmpty (Models.group.profileText)) {
				this.profileText.text = StringExtensions.Italic (Models.i18n.Get ("group.noProfileText"));
				this.profileEdit.text = string.Empty;
				this.profileText.alignment = TextAnchor.MiddleCenter;
			} else {
				this.profileText.text = Models.group.profileText;
				this.profileEdit.text = Models.group.profileText;
				this.profileText.alignment = TextAnchor.MiddleLeft;
			}
			// An empty message shows a prompt to editors and a plain notice to everyone else. In
			// that case motdEdit is not cleared, so it keeps its previous text.
			if (string.IsNullOrEmpty (Models.group.motd)) {
				this.motd.text = StringExtensions.Italic (GroupHelpers.CanEditGroup (Models.group) ? Models.i18n.Get ("group.motd") : Models.i18n.Get ("group.noMotd"));
			} else {
				this.motd.text = Models.group.motd;
				this.motdEdit.text = Models.group.motd;
			}
			this.nameEdit.text = Models.group.name;
			this.tagEdit.text = Models.group.tag;
			this.searchingButton.SetActive (GroupHelpers.CanEditGroup (Models.group));
			// The button's target graphic follows whichever of the two images is visible.
			this.searchingButton.targetGraphic = Models.group.searching ? this.searchingYes : this.searchingNo;
			this.searchingYes.SetActive (Models.group.searching);
			this.searchingNo.SetActive (!Models.group.searching);
			this.SetLogo (Models.group);
		}
		private void PrepareMembersAndApplicants(){
			this._memberPool.Mark();
			// Only members get the callback that opens the member editor; applicant rows are
			// created without it.
			foreach (var member in Models.group.members.Values) {
				GroupMember gm = this._memberPool.AddTo(this.membersContainer);
				gm.Init(Models.group, member, (selected) => {this.ShowMemberEditor(selected);});
			}
			foreach (var applicant in Models.group.applicants) {
				GroupMember gm = this._memberPool.AddTo(this.membersContainer);
				gm.Init(Models.group, applicant);
			}
			this._memberPool.Trim();
		}
		private void PrepareAchievements(){
			this._acvPool.Mark();
			foreach (var acv in Models.group.achievements) {
				this._acvPool.AddTo(this.acvContainer).Init(acv.acvID, acv.stage);
			}
			this._acvPool.Trim();
		}
		private void PrepareGroupWarStats(){
			// Floats make the division fractional. For example, total 10 and won 7 give lost 3, a
			// ratio of 0.7, about "70%" and a fill of 0.7. A total of 0 gives a ratio of 0.
			float total = Models.group.groupWarsTotal;
			float won = Models.group.groupWarsWon;
			float lost = total - won;
			float ratio = total > 0 ? won / total : 0f;
			
			this.gwTotal.text = total.ToString ("N0");
			this.gwWon.text = won.ToString ("N0");
			this.gwLost.text = lost.ToString ("N0");
			this.gwRatioText.text = ratio.ToString ("P0");
			this.gwRatio.fillAmount = ratio;
		}
		public void SetLogo(IProfile profile){
			this.groupIcon.SetData (profile,true);
			this.logoEditor.SetLogo (profile.image);
		}
		public void ShowNameEdit(){
			// The name editor and the profile editor share space with the searching panel, so
			// opening one hides the other two.
			this.nameEditContainer.SetActive (true);
			this.searching.SetActive (false);
			this.profileEdit.SetActive (false);
		}
		public void HideNameEdit(){
			this.nameEditContainer.SetActive (false);
			this.searching.SetActive (true);
		}
		public void ShowProfileEdit(){
			this.profileEdit.SetActive (true);
			this.searching.SetActive (false);
			this.nameEditContainer.SetActive (false);
		}
		public void HideProfileEdit(){
			this.profileEdit.SetActive (false);
			this.searching.SetActive (true);
		}
		public void ShowMotdEdit(){
			this.motdEditContainer.SetActive (true);
			this.motd.SetActive (false);
			this.editMotd.SetActive (false);
		}
		public void HideMotdEdit(){
			this.motdEditContainer.SetActive (false);
			this.motd.SetActive (true);
			this.editMotd.SetActive (true);
		}
		public void ShowGroupWarsPage(){
			this.gwPage.SetActive (true);
		}
		public void HideGroupWarsPage(){
			this.gwPage.SetActive (false);
		}
		public void SaveName(){
			string name = this.nameEdit.text.Trim ();
			string tag = this.tagEdit.text.Trim ();
			// Both length bounds are inclusive. If a check fails, nothing is sent and the panel
			// stays open.
			if (name.Length < Group.NAME_MIN_LENGTH || name.Length > Group.NAME_MAX_LENGTH) {
				Dialog.Show (Models.i18n.Get("error"), Models.i18n.Get("group.create.nameLengthError"));
				return;
			}
			if (tag.Length < Group.TAG_MIN_LENGTH || tag.Length > Group.TAG_MAX_LENGTH) {
				Dialog.Show (Models.i18n.Get("error"), Models.i18n.Get("group.create.tagLengthError"));
				return;
			}
			// Name and tag are sent as separate actions, and only for the ones that changed.
			if (name != Models.group.name) {
				new ModifyGroup("name", name).Run();
			}
			if (tag != Models.group.tag) {
				new ModifyGroup("tag", tag).Run();
			}
			// Writes the trimmed values back into the input fields.
			this.nameEdit.text = name;
			this.tagEdit.text = tag;
			this.HideNameEdit ();
		}
		public void SaveProfileText(){
			string profileText = this.profileEdit.text.Trim ();
			if (profileText != Models.group.profileText) {
				new ModifyGroup("profileText", profileText).Run();
			}
			this.HideProfileEdit ();
		}
		public void SaveMotd(){
			string motd = this.motdEdit.text.Trim ();
			if (motd != Models.group.motd) {
				new ModifyGroup("motd", motd).Run();
			}
			this.HideMotdEdit ();
		}
		public void ShowLogoEditor(){
			this.logoEditor.SetActive (true);
		}
		public void HideLogoEditor(){
			this.logoEditor.SetActive (false);
		}
		public void ShowMemberEditor(Group.Member member){
			this.memberEditor.SetData (member);
			this.memberEditor.SetActive (true);
		}
		public void HideMemberEditor(){
			this.memberEditor.SetActive (false);
		}
		public void SaveImage(){
			// Builds "background.middle.foreground", the same three-part shape that
			// GroupMemberBadge.SetColor splits.
			string image = string.Format ("{0}.{1}.{2}", this.logoEditor._preview.background, this.logoEditor._preview.middle, this.logoEditor._preview.foreground);
			if (image != Models.group.image) {
				new ModifyGroup("image", image).Run();
				this.logoEditor.SetLogo (image);
			}
			this.HideLogoEditor ();
		}
		public void ShowSearchingOption(){
			// Yes turns searching on and No turns it off. Each answer closes the dialog first and
			// sends only when the state actually changes.
			Dialog.Show (Models.i18n.Get ("group.searching.title"), Models.i18n.Get ("group.searching.text"), Models.i18n.Get ("yes"), (diag) => {
				diag.SlideOut();
				if(Models.group.searching){
					return;
				}
				new ModifyGroup("searching", "1").Run();
			}, Models.i18n.Get ("no"), (diag) => {
				diag.SlideOut();
				if(!Models.group.searching){
					return;
				}
				new ModifyGroup("searching", "0").Run();
			});
		}
		public void ShowDeleteOption(){
			Dialog.Show (Models.i18n.Get ("group.delete.title"), Models.i18n.Get ("group.delete.text"), Models.i18n.Get ("yes"), (diag) => {
				// The overlay closes once the deletion reports back. The dialog is closed through
				// the overlay's dialog reference and not through diag.
				new DeleteGroup().Run(_ => {
					scene.ui.UiController.overlay.HideFullscreen();
				});
				scene.ui.UiController.overlay.dialog.SlideOut ();
			}, Models.i18n.Get ("no"));
		}
	}
}
