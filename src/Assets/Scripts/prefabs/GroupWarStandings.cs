/*
 * Shows the score of the running group war: own and opponent names, logos and points, plus a
 * countdown to the war's end. After UI initialization it redraws on each group change. It hides
 * itself when no war is running and replaces its countdown timer on every redraw. ShowDetails
 * loads the war's info and opens it in a fullscreen result page.
 */
using System;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using scene;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
	public class GroupWarStandings : MonoBehaviour
	{
		public Text warCountdown;
		public Text myName;
		public Logo myLogo;
		public Text myPoints;
		public Text opponentName;
		public Logo opponentLogo;
		public Text opponentPoints;

		private TimerController.Timer _warTimer;

		private void OnEnable()
		{
			UiController.InitializedEvent += delegate
			{
				Group.Changed += OnGroupChanged;
			};
		}

		private void OnDisable()
		{
			if (_warTimer != null)
			{
				TimerController.DeregisterTimer(_warTimer);
				_warTimer = null;
			}
			Group.Changed -= OnGroupChanged;
		}

		void OnWarTick(double remaining)
		{
			warCountdown.text = Utilities.FormatTime(remaining);
		}

		void OnGroupChanged(object sender, ChangedArgs<Group> args)
		{
			UpdateView(args.Now);
		}

		void UpdateView(Group group)
		{
			if (group.groupWar == null)
			{
				gameObject.SetActive(false);
				return;
			}

			if (_warTimer != null)
			{
				TimerController.DeregisterTimer(_warTimer);
				_warTimer = null;
			}

			// The war ends a configured number of seconds after its start; for example, a start at
			// 18:00 with 7200 seconds ends at 20:00.
			DateTime end = group.groupWar.dtStart +
						   TimeSpan.FromSeconds(Models.con.game.groupWarMaxDuration);
			_warTimer = TimerController.RegisterTimer(end, OnWarTick, updateInterval: 1);

			myLogo.SetData(group, false);
			myName.text = group.name;
			myPoints.text = group.groupWar.points.ToString("N0");

			opponentLogo.SetData(group.groupWar.opponent, false);
			opponentName.text = group.groupWar.opponent.name;
			opponentPoints.text = group.groupWar.opponentPoints.ToString("N0");
		}

		public void ShowDetails()
		{
			// Requires Models.group.groupWar to be set, since its warID selects the war to load.
			new GetGroupWarInfo(Models.group.groupWar.warID).Run(delegate(GetGroupWarInfo.Result result)
			{
				UiController.overlay.ShowFullscreen<GroupWarResult>(
					"groupWarResult",
					delegate(GroupWarResult page)
					{
						page.SetData(result.warInfo, false);
					}
				);
			});
		}
	}
}
