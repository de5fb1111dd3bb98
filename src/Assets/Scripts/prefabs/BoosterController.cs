/*
 * Owns the set of booster buttons. OnEnable initialises each button from the booster constants
 * keyed by the button's GameObject name, and the buttons are refreshed whenever the user model
 * changes. It opens the booster purchase window for a button and handles that window's submit by
 * checking coins before running the buy action.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using scene;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using static drataVio.models.Constants;
using scene.ui;

namespace prefabs
{
	public class BoosterController : MonoBehaviour
	{
		public BoosterButtonController[] boosterButtons;

		private bool _enabled;

		public bool dirty
		{
			get{
				return boosterButtons.Any(b => b.dirty);
			}
		}

		void OnEnable()
		{
			Init();

			// use a flag to ignore changes until we're done loading
			_enabled = false;
			ChangeEventSource<User>.Changed += OnUserChanged;
			_enabled = true;
		}

		void OnDisable()
		{
			ChangeEventSource<User>.Changed -= OnUserChanged;
		}

		private void OnUserChanged(object sender, ChangedArgs<User> args)
		{
			if(!_enabled)
			{
				return;
			}
			Refresh();
		}

		private void Init()
		{
			foreach(var btn in boosterButtons)
			{
				btn.Init(this, Models.con.boosterItems[btn.name]);
			}
		}

		private void Refresh()
		{
			foreach(var btn in boosterButtons)
			{
				btn.Refresh();
			}
		}

		public List<string> GetActiveBoosters()
		{
			return boosterButtons.Where(b => b.active).Select(b => b.name).ToList();
		}

		public void OnBoosterButtonOpenPage(BoosterItem booster)
		{
			Window.Show<BattleBoosterPage>("battleBooster", delegate(BattleBoosterPage page)
			{
				page.SetData(this, booster);
			});
		}

		/// <summary>
		/// The price is coin per item times value, so 3 boosters at 20 coins cost 60. Too few coins
		/// opens the coin shop instead, and a non-positive value does nothing.
		/// </summary>
		public void OnBoosterPageSubmit(Button button, BoosterItem booster, int value)
		{
			if(value <= 0)
			{
				return;
			}

			int coins = booster.coin * value;
			if(Models.user.coin < coins)
			{
				UiController.overlay.ShowCoinShop();
			}
			else
			{
				new BuyBoosterItem(booster.type, value).SetButton(button).Run(
					delegate(DefaultResult data)
					{
						Window.Hide(true);
					}
				);
			}
		}
	}
}
