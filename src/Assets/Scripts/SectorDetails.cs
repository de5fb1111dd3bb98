/*
 * Shows a region's name and a localized countdown to a liberation time that updates every second.
 * The countdown runs on a timer registered with TimerController. Showing a new countdown replaces
 * the old timer, disabling the component deregisters it, and the countdown text hides itself when
 * the timer reports its end.
 */
using UnityEngine;
using System;
using drataVio.models;
using drataVio.core;
using UnityEngine.UI;
using scene.ui;

public class SectorDetails : MonoBehaviour
{
	/// <summary>
	/// Displays general information about the passed region
	/// </summary>
	public Text _txtInfo;
	public Text _txtCountdown;

	private TimerController.Timer _timer;

	private void OnDisable()
	{
		if(_timer != null)
		{
			TimerController.DeregisterTimer(_timer);
			_timer = null;
		}
	}

	private void OnSecondTick(double totalSecondsTillEnd)
	{
		_txtCountdown.text = Models.i18n.Get("map.countdown", "time", Utilities.FormatTime(totalSecondsTillEnd));
	}

	private void OnCountdownEnded()
	{
		_txtCountdown.gameObject.SetActive(false);
	}

	public void SetRegion(string name)
	{
		_txtInfo.text = Models.i18n.Get("map.targetDetails", "name", name);
	}

	public void ShowCountdown(DateTime? dtLiberation)
	{
		if(dtLiberation == null)
		{
			_txtCountdown.gameObject.SetActive(false);
		}
		else
		{
			// Deregister the previous timer first so only one timer writes into _txtCountdown.
			if(_timer != null)
			{
				TimerController.DeregisterTimer(_timer);
			}
			_timer = TimerController.RegisterTimer(dtLiberation.Value, OnSecondTick, 1, OnCountdownEnded);
			_txtCountdown.gameObject.SetActive(true);
		}
	}
}
