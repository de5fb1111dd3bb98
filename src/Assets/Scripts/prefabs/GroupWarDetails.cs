/*
 * Fills a group war detail panel with the time span, both groups' names, logos and points, and a
 * member statistics list for each side. Init stores the war record and then runs SetTime,
 * SetGroupInfos and SetMembers in that order. One pool of entry objects is created on the first
 * Init and reused on later calls. Both sides' containers draw their entries from that same pool.
 */
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs {
	public class GroupWarDetails : MonoBehaviour {
		public GroupWarInfoMemberStatsEntry memberStatsPrefab;
		public GameObject myMemberStatsContainer;
		public GameObject opponentMemberStatsContainer;
		public Text time;
		public Text myName;
		public Logo myLogo;
		public Text myPoints;
		public Text opponentName;
		public Logo opponentLogo;
		public Text opponentPoints;
		private GetGroupWarInfo.GroupWarInfo _groupWar;
		private GOPool<GroupWarInfoMemberStatsEntry> _memberStats = null;

		public void Init(GetGroupWarInfo.GroupWarInfo groupWar){
			// The pool is built only once, so repeated Init calls reuse the same pool.
			if (this._memberStats == null) {
				this._memberStats = GOPool.Create(this.memberStatsPrefab);
			}
			this._groupWar = groupWar;
			this.SetTime ();
			this.SetGroupInfos ();
			this.SetMembers ();
		}
		private void SetTime(){
			DateTime start = this._groupWar.dtStart.ToLocalTime ();
			// A war with no end time yet is shown as "start - ???".
			if (!this._groupWar.dtEnd.HasValue) {
				this.time.text = Utilities.GetNaturalTime (start) + " - ???";
				return;
			}
			DateTime end = this._groupWar.dtEnd.Value.ToLocalTime ();
			// When start and end fall on the same local day, only the end's short time follows, as
			// in "natural start - 18:30". Otherwise both ends are shown in natural form.
			if (start.Date == end.Date) {
				this.time.text = Utilities.GetNaturalTime (start) + " - " + end.ToString ("t");
			} else {
				this.time.text = Utilities.GetNaturalTime (start) + " - " + Utilities.GetNaturalTime (end);
			}
		}
		private void SetGroupInfos(){
			this.myName.text = Models.group.name;
			this.myLogo.SetData (Models.group, false);
			// Points at or above the configured maximum are bold and coloured. Both sides then
			// show "points | max".
			string points = this._groupWar.points >= Models.con.game.groupWarMaxPoints ? StringExtensions.Color (StringExtensions.Bold (this._groupWar.points.ToString ("N0")), "#EBEBEB") : this._groupWar.points.ToString ("N0");
			this.myPoints.text = points + " | " + Models.con.game.groupWarMaxPoints.ToString ("N0");
			this.opponentName.text = this._groupWar.opponent.name;
			this.opponentLogo.SetData (this._groupWar.opponent, false);
			points = this._groupWar.opponentPoints >= Models.con.game.groupWarMaxPoints ? StringExtensions.Color (StringExtensions.Bold (this._groupWar.opponentPoints.ToString ("N0")), "#EBEBEB") : this._groupWar.opponentPoints.ToString ("N0");
			this.opponentPoints.text = points + " | " + Models.con.game.groupWarMaxPoints.ToString ("N0");
		}
		private void SetMembers(){
			// Both lists are added between a single Mark and a single Trim on the shared pool.
			// Each list is sorted by points, highest first.
			this._memberStats.Mark();
			foreach (GetGroupWarInfo.GroupWarMemberStats stats in this._groupWar.members.OrderByDescending (x => x.points)) {
				this._memberStats.AddTo(this.myMemberStatsContainer).SetData(stats);
			}
			foreach (GetGroupWarInfo.GroupWarMemberStats stats in this._groupWar.opponentMembers.OrderByDescending (x => x.points)) {
				this._memberStats.AddTo(this.opponentMemberStatsContainer).SetData(stats);
			}
			this._memberStats.Trim();
		}
		public void SetActive(bool activeSelf){
			this.gameObject.SetActive (activeSelf);
		}
	}
}
