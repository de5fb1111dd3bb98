/*
 * Shows the countdown to the next group war, then a short assignment countdown. After the UI
 * initializes, group and global model changes rerun UpdateCountdown, which either hides the object
 * or replaces the single live timer. When the war timer expires, it chains a ten-second assignment
 * timer. That timer's end triggers a refresh that shows a failure message or hides the object.
 */
using System;
using drataVio;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using scene;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
	public class GroupWarCountdown : MonoBehaviour
	{
		public Text countdown;
		public Logo logo;
		public GameObject opponent;

		/// <summary>
		/// Holds whichever timer is running, the war timer or the assignment timer that replaces it
		/// on expiry, so OnDisable can deregister it.
		/// </summary>
		private TimerController.Timer _timer;
		private bool _init;

		void OnEnable()
		{
			UiController.InitializedEvent += delegate
			{
				_init = false;
				Group.Changed += OnGroupChanged;
				All.Changed += OnAllChanged;
			};
		}

		void OnDisable()
		{
			if (_timer != null)
			{
				TimerController.DeregisterTimer(_timer);
				_timer = null;
			}
			Group.Changed -= OnGroupChanged;
			All.Changed -= OnAllChanged;
		}

		void OnTick(double remaining)
		{
			countdown.text = Utilities.FormatTime(remaining);
		}

		void OnAssignTick(double remaining)
		{
			countdown.text = Models.i18n.Get("groupWar.queue.assigning", "sec", (int) remaining);
		}

		void OnAssignDone()
		{
			new Refresh().Run(delegate
			{
				// if still queued, show failed message, otherwise hide countdown, since we became part of a war
				if (Models.group.groupWarRegistration != null)
				{
					UiController.overlay.feedback.AddFeedbackMessage(
						Models.i18n.Get("groupWar.queue.assigning.failed"), scene.audio.Sound.NEW_MESSAGE.Play
					);
					UpdateCountdown();
				}
				else
				{
					gameObject.SetActive(false);
				}
			});
		}

		/// <summary>
		/// Global changes only count until the first group change has been handled; after that,
		/// group changes alone drive the display.
		/// </summary>
		void OnAllChanged(object sender, ChangedArgs<All> args)
		{
			if ( ! _init) // due to inconsistent init order
			{
				UpdateCountdown();
			}
		}

		void OnGroupChanged(object sender, ChangedArgs<Group> args)
		{
			UpdateCountdown();
			_init = true;
		}

		void UpdateCountdown()
		{
			// Hides when there is no group, when there is neither a scheduled war nor a
			// registration (&& binds before ||), or when a war is already running.
			if ( ! Models.user.hasGroup || !Models.all.nextGroupWar.HasValue && Models.group.groupWarRegistration == null || Models.group.groupWar != null)
			{
				gameObject.SetActive(false);
				return;
			}

			if (_timer != null)
			{
				TimerController.DeregisterTimer(_timer);
				_timer = null;
			}

			// Rounds up to the next full server hour: at 14:20:30, 3600 - 1230 = 2370 seconds
			// gives 15:00:00, and exactly on the hour gives one hour later.
			DateTime nextWar = App.ServerNow.Add(
				TimeSpan.FromSeconds(3600 - App.ServerNow.TimeOfDay.TotalSeconds % 3600)
			);

			if (Models.all.nextGroupWar != null && Models.all.nextGroupWar.Value > nextWar)
			{
				nextWar = Models.all.nextGroupWar.Value;
			}

			_timer = TimerController.RegisterTimer(nextWar, OnTick, 1, delegate
			{
				_timer = TimerController.RegisterTimer(App.ServerNow.Add(TimeSpan.FromSeconds(10)), OnAssignTick, 1, OnAssignDone);
			});

			logo.gameObject.SetActive(Models.group.groupWarRegistration != null);
			logo.SetData(Models.group, false);

			opponent.SetActive(Models.group.groupWarRegistration != null);
		}
	}
}
