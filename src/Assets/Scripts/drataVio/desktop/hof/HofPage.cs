/*
 * Drives a hall-of-fame tab for users or groups: it fetches a month's ranking, fills three leader
 * slots and the player's own rows, and counts down to the next month. Refresh is run on enable and
 * on each month selection, and it caches the list in _data. ShowCurrentRanking reuses that cache
 * without a new request. RefreshRanking is a second request path that feeds only the scrolling
 * list and the own-rank toggle, in either the normal or the player-range mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using drataVio;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.profiles;

using GetRanking = drataVio.core.actions.GetRanking;
using DefaultResult = drataVio.core.DefaultResult;

namespace prefabs {

	public class HofPage : TabPage {

		private const int LEADER_COUNT = 3;

		public string rankingType;
		public ListBox _ddlMonth;
		public RankingEntry myRank;
		public List<HofLeader> leaders;
		public Text remaining;
		public GameObject currentRanking, noData;

		public RankingEntry myRankToggle;
		public GameObject highlighter, _scrollArea;
		public RankingScroller rankingScroller;
		public GameObject loadingHint;

		private GetRanking.RankingType	_type;
		private bool _myRange = false;
		private List<IProfile> _data;

		private TimerController.Timer _timer;

		public override string GetTitle() {
			return Models.i18n.Get("ranking." + rankingType);
		}

		void Awake() {
			// Any rankingType other than "hof" selects the group hall of fame, and SetRewards uses
			// the same test to pick group reward values.
			_type = ( this.rankingType == "hof" ) ? GetRanking.RankingType.HOF : GetRanking.RankingType.GROUP_HOF;
			SetRewards();

			_ddlMonth.onValueChanged += OnMonthSelected;
		}

		void OnEnable() {
			SetTimer ();
			Refresh ();
		}

		void OnDisable() {
			if (_timer != null) {
				TimerController.DeregisterTimer (_timer);
				_timer = null;
			}
		}

		public void OnMonthSelected(ListBox aListBox) {
			Refresh ();
		}

		private void SetTimer() {
			if (_timer != null) {
				TimerController.DeregisterTimer (_timer);
				_timer = null;
			}

			// The target is midnight on the first of next month in server time; AddMonths rolls
			// December into January, so December 15 yields January 1 of the following year.
			DateTime target = new DateTime (
				App.ServerNow.Year,
				App.ServerNow.Month,
				1,
				0,
				0,
				0
			).AddMonths (1);
			SetRemaining (target.Subtract (App.ServerNow).TotalSeconds);
			// Any previous timer was dropped above, so at most one countdown runs; SetTimer itself
			// is handed over as the final callback.
			_timer = TimerController.RegisterTimer (target, SetRemaining, 1, SetTimer);
		}

		private void SetRemaining(double remaining) {
			string month = App.ServerNow.ToString("MMMM").ToUpper().Bold().Color("#00AA3DFF");
			string time = Utilities.FormatTime (remaining).Bold().Color("#00AA3DFF");
		
			this.remaining.text = Models.i18n.Get ("hof.remaining", new object[] {
				"month", month,
				"remaining", time
			});
		}

		/// <summary>
		/// Rewards go by position in the leaders list: the first three views get the first, second
		/// and third prize from config, and any further view is left untouched.
		/// </summary>
		private void SetRewards() {
			int rank = 1;
			foreach (HofLeader leader in leaders) {
				if (rank == 1) {
					leader.SetReward (( this.rankingType == "hof" ) ?
						Models.con.game.hofUsersCoinsFirst :
						Models.con.game.hofGroupsCoinsFirst
					);
				} else if (rank == 2) {
					leader.SetReward (( this.rankingType == "hof" ) ?
						Models.con.game.hofUsersCoinsSecond :
						Models.con.game.hofGroupsCoinsSecond
					);
				} else if (rank == 3) {
					leader.SetReward (( this.rankingType == "hof" ) ?
						Models.con.game.hofUsersCoinsThird :
						Models.con.game.hofGroupsCoinsThird
					);
				}

				rank++;
			}
		}

		public void Refresh() {
			// A month list with no selection (-1) falls back to index 0.
			int month = _ddlMonth.GetSelectedIndex () != -1 ? _ddlMonth.GetSelectedIndex () : 0;
			(new GetRanking (_type, month, _myRange)).Run (delegate(GetRanking.Result result) {
				SetData(result);
				result.player.Accept(this.myRank);
				result.player.Accept (myRankToggle);

				// OnDisable drops the countdown, so it is re-armed only while the page is shown.
				if (gameObject.activeInHierarchy) {
					SetTimer ();
				}
			});
		}

		private void SetData(GetRanking.Result result) {
			this._ddlMonth.SetOptions (result.yearMonth.ToArray ());
			this._ddlMonth.SetSelectedIndex (result.yearMonthIndex);
			this._ddlMonth.enabled = result.yearMonth.Count > 0;

			result.player.Accept (myRankToggle);
			_data = result.ranking;
			SetLeaders ();
		}

		private void SetLeaders() {
			// The local list shadows the leaders field: it holds at most LEADER_COUNT profiles,
			// while this.leaders holds the views, which must number at least LEADER_COUNT. With
			// two profiles, views 0 and 1 are filled and view 2 is hidden.
			List<IProfile> leaders = ( _data.Count > LEADER_COUNT ) ?
				_data.Take (LEADER_COUNT).ToList () : _data;
			
			noData.SetActive (leaders.Count == 0);

			for (int i = 0; i < LEADER_COUNT; i++) {
				this.leaders [i].gameObject.SetActive (leaders.Count > i);

				if ( leaders.Count <= i ) {
					continue;
				}

				leaders [i].Accept (this.leaders [i]);
			}
		}

		public void ShowCurrentRanking() {
			loadingHint.SetActive (false);
			highlighter.SetActive (false);
			SetRankingData(_data);

			currentRanking.SetActive(true);
		}

		public void ShowMyRange(bool myRange = true) {
			// A new request is made only when the mode changes; the ranking panel is shown either
			// way.
			if (_myRange != myRange) {
				_myRange = myRange;
				RefreshRanking ();
			}

			currentRanking.SetActive(true);
		}

		public void ToggleMyRange() {
			ShowMyRange (!_myRange);
		}

		public void RefreshRanking() {
			int month = _ddlMonth.GetSelectedIndex () != -1 ? _ddlMonth.GetSelectedIndex () : 0;

			rankingScroller.gameObject.SetActive (false);
			loadingHint.SetActive (true);
			highlighter.SetActive (_myRange);

			(new GetRanking (_type, month, _myRange)).Run (delegate(GetRanking.Result result) {
				SetRankingDetails (result);
			});
		}

		public void SetRankingDetails(GetRanking.Result result){
			// The server's showPlayerRange overrides the requested mode, so the highlighter
			// follows what was actually returned.
			_myRange = result.showPlayerRange;
			highlighter.SetActive(_myRange);

			IProfile player = result.player;
			List<IProfile> rankingData = result.ranking;

			player.Accept (myRankToggle);

			_scrollArea.SetActive(rankingData.Count > 0);

			SetRankingData(rankingData);
			loadingHint.SetActive (false);
		}

		private void SetRankingData(List<IProfile> data) {
			rankingScroller.SetData (data);

			// The jump to the top is done only when there are rows to show.
			if (data.Count > 0) {
				rankingScroller.ToFirst ();
			}

			rankingScroller.gameObject.SetActive (true);
		}

	}
}
