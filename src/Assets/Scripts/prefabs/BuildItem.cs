/*
 * Shows one town building in the build list and drives its upgrade button. Init subscribes to town
 * changes, and to ware changes for production buildings, then Refresh rebuilds the whole card from
 * the current Building: title, level, costs and an optional progress bar. Refresh then picks one
 * state, checked in this order: a locked outpost shop, an unmet building requirement, an allowed
 * upgrade, a running upgrade with a per-second countdown timer, or maximum level. DeInit drops the
 * subscriptions and the timer, and OnUpgradeButtonClick picks the same action that Refresh
 * advertised on the button.
 */
using System;
using scene;
using scene.audio;
using UnityEngine;
using UnityEngine.UI;
using drataVio;
using drataVio.models;
using static drataVio.models.Constants;
using drataVio.models.types;
using drataVio.core;
using drataVio.core.actions;

namespace prefabs
{
	public class BuildItem : MonoBehaviour
	{
		public Text titleText;
		public Image image;
		public Image icon;
		public Slider additional;
		public Text additionalInfo;
		public Text levelText;
		public Transform upgradeImage;
		public Text upgradeText;
		public Text countdown;
		public GameObject costsContainer;
		public UpgradeResource money;
		public UpgradeResource time;
		public UpgradeButton2 btnUpgrade;
		public Text requirementText;
		public Material grayscaler;
		
		private Color _defaultColor = new Color32(1, 173, 239, 255);
		private Color _warningColor = new Color32(195, 95, 95, 255);
		private Town.Building _model;
		/// <summary>
		/// Set in Init for building types that produce wares; it decides whether OnWaresChanged is
		/// subscribed and later unsubscribed.
		/// </summary>
		private bool _hasBuildingWares;
		private Town.NextEntry _nextBuilding;
		/// <summary>
		/// Countdown registered while an upgrade is running; Refresh and DeInit deregister it
		/// first, so each item keeps at most one live timer.
		/// </summary>
		private TimerController.Timer _timer;
		/// <summary>
		/// While true, the change handlers ignore events, so nothing refreshes before Init has
		/// finished subscribing.
		/// </summary>
		private bool _initializing;
		public GameObject lockPane;

		public void Init(Town.Building model)
		{
			_model = model;
			_initializing = true;
			ChangeEventSource<Town>.Changed += OnTownChanged;

			switch(model.type)
			{
				case "bar":
				case "betwin":
				case "garage":
				case "nightclub":
				case "shipping":
				case "tabledance":
				case "tattoo":
					_hasBuildingWares = true;
					break;
				default:
					_hasBuildingWares = false;
					break;
			}
			if(_hasBuildingWares)
			{
				ChangeEventSource<Wares>.Changed += OnWaresChanged;
			}

			_initializing = false;
			Refresh();
		}

		public void DeInit()
		{
			ChangeEventSource<Town>.Changed -= OnTownChanged;

			if(_hasBuildingWares)
			{
				ChangeEventSource<Wares>.Changed -= OnWaresChanged;
			}

			if(_timer != null)
			{
				TimerController.DeregisterTimer(_timer);
				_timer = null;
			}
		}

		private void OnTownChanged(object sender, ChangedArgs<Town> e)
		{
			if(_model == null)
			{
				throw new InvalidOperationException("_model not set");
			}
			if(_initializing)
			{
				return;
			}

			// Re-reads the building by type so the card reflects the entry currently held in
			// Models.town.buildings, not the one passed to Init.
			_model = Models.town.buildings[_model.type];
			Refresh();
		}

		private void OnWaresChanged(object sender, ChangedArgs<Wares> e)
		{
			if(_model == null)
			{
				throw new InvalidOperationException("_model not set");
			}
			if(!_hasBuildingWares)
			{
				throw new InvalidOperationException("_hasBuildingWares not set");
			}
			if(_initializing)
			{
				return;
			}

			// Ware changes only affect the production bar, so the rest of the card is left alone.
			SetAdditionalInfo();
		}

		private void Refresh()
		{
			// Drops any countdown from the previous state before the new state is chosen; a new
			// timer is registered only while an upgrade is still running.
			if(_timer != null)
			{
				TimerController.DeregisterTimer(_timer);
				_timer = null;
			}

			Constants.Building constant = _model.GetCon();
			Town.NextEntry nextEntry = _model.GetNext();

			int maxLevel = constant.maxLevel;

			image.sprite = constant.image;
			SetIcon();
			
			titleText.text = _model.GetName();
			// For level 3 of max 10 this gives the translated "level" word followed by "3 | 10",
			// with only the separator colored.
			levelText.text = Models.i18n.Get("level") + " " + _model.level + " | ".Color("#878787") + maxLevel;
			
			money.SetValues(_model.upgradeCosts.money, Models.town.wares.money);
			
			time.SetTime(_model.upgradeDuration);

			SetAdditionalInfo();

			string requirementString = null;
			// Only the first unmet requirement is reported. If barracks must be at level 3 but is
			// at 2, the text becomes the barracks name, the level word with 3, and the missing
			// word.
			foreach(var kvp in _model.buildingRequirements)
			{
				if(Models.town.buildings[kvp.Key].level < kvp.Value)
				{
					string friendlyName = Models.i18n.Get(string.Format("building.{0}.name", kvp.Key));
					string levelString = Models.i18n.Get("level") + " " + kvp.Value;

					requirementString = friendlyName + " " + levelString + " " + Models.i18n.Get("missing");
					break;
				}
			}

			upgradeImage.SetActive(false);
			upgradeText.SetActive(false);
			countdown.SetActive(false);
			costsContainer.SetActive(true);
			lockPane.SetActive(false);
			// Buildings that appear as shop values in WARETYPE_TO_SHOP belong to an outpost.
			// Without a transport to that outpost, the card is replaced by the lock pane, which
			// leads to the outpost window.
			if(AOutpostSection.WARETYPE_TO_SHOP.ContainsValue(_model.type))
			{ // Wares shop
				if(!Models.map.transports.ContainsKey(AOutpostSection.SHOP_TO_OUTPOST[_model.type]))
				{
					additional.SetActive(false);
					costsContainer.SetActive(false);
					lockPane.SetActive(true);
				}
				else if(!string.IsNullOrEmpty(requirementString))
				{
					btnUpgrade.SetActive(false);
					image.material = grayscaler;
					icon.material = grayscaler;
					requirementText.SetActive(true);
					requirementText.text = requirementString;
				}
				else
				{
					requirementText.SetActive(false);
					btnUpgrade.SetActive(true);
					image.material = null;
					icon.material = null;
					// Upgrade allowed: coins are the town's job coins plus what BuyAndStart
					// computes for the upgrade costs. A total of 0 gives a plain upgrade;
					// otherwise the label offers buy-and-start, for example for 1,500 coins.
					if(Models.town.MayUpgrade(_model))
					{
						int coins = Models.town.GetJobCoins() + BuyAndStart.GetCoinsForCost(_model.upgradeCosts);
						if(coins == 0)
						{
							btnUpgrade.SetLabel(Models.i18n.Get("building.upgrade"));
							btnUpgrade.SetStyle(UpgradeButton2.Style.DEFAULT);
						}
						else
						{
							btnUpgrade.SetLabel(Models.i18n.Get("building.buyAndStart", new object[]{"num", coins.ToString("N0")}));
							btnUpgrade.SetStyle(UpgradeButton2.Style.COINS);
						}
					}
					else if(nextEntry != null)
					{
						_nextBuilding = nextEntry;
						btnUpgrade.SetStyle(UpgradeButton2.Style.COINS);
		
						double remaining = (nextEntry.dtEnd - App.ServerNow).TotalSeconds;
						OnSecondTick(remaining);
						
						// must reference local due to async nature of callback, set to null when done
						_timer = TimerController.RegisterTimer(nextEntry.dtEnd, OnSecondTick);
		
						costsContainer.SetActive(false);
						upgradeImage.SetActive(true);
						upgradeText.SetActive(true);
						countdown.SetActive(true);
					}
					else if(_model.level >= maxLevel)
					{
						btnUpgrade.SetActive(false);
						costsContainer.SetActive(false);
					}
					else
					{
						throw new InvalidOperationException("level = " + _model.level + ", maxLevel = " + maxLevel);
					}
				}
			}
			else if(!string.IsNullOrEmpty(requirementString))
			{
				btnUpgrade.SetActive(false);
				image.material = grayscaler;
				icon.material = grayscaler;
				requirementText.SetActive(true);
				requirementText.text = requirementString;
			}
			else
			{ // no connection to Outpost, a Shop or main part of the town
				requirementText.SetActive(false);
				btnUpgrade.SetActive(true);
				image.material = null;
				icon.material = null;

				if(Models.town.MayUpgrade(_model))
				{
					int coins = Models.town.GetJobCoins() + BuyAndStart.GetCoinsForCost(_model.upgradeCosts);
					if(coins == 0)
					{
						btnUpgrade.SetLabel(Models.i18n.Get("building.upgrade"));
						btnUpgrade.SetStyle(UpgradeButton2.Style.DEFAULT);
					}
					else
					{
						btnUpgrade.SetLabel(Models.i18n.Get("building.buyAndStart", new object[]{"num", coins.ToString("N0")}));
						btnUpgrade.SetStyle(UpgradeButton2.Style.COINS);
					}
				}
				else if(nextEntry != null)
				{
					_nextBuilding = nextEntry;
					btnUpgrade.SetStyle(UpgradeButton2.Style.COINS);
	
					double remaining = (nextEntry.dtEnd - App.ServerNow).TotalSeconds;
					OnSecondTick(remaining);
					
					// must reference local due to async nature of callback, set to null when done
					_timer = TimerController.RegisterTimer(nextEntry.dtEnd, OnSecondTick);
	
					costsContainer.SetActive(false);
					upgradeImage.SetActive(true);
					upgradeText.SetActive(true);
					countdown.SetActive(true);
				}
				else if(_model.level >= maxLevel)
				{
					btnUpgrade.SetActive(false);
					costsContainer.SetActive(false);
				}
				else
				{
					throw new InvalidOperationException("level = " + _model.level + ", maxLevel = " + maxLevel);
				}
			}
		}

		/// <summary>
		/// Progress is elapsed time over total time. For a 100-second upgrade with 25 seconds
		/// remaining, progress is 1 - 25/100 = 0.75, shown with P0 as about 75%. Each text is
		/// assigned only when it changes.
		/// </summary>
		private void OnSecondTick(double remaining)
		{
			btnUpgrade.SetLabel(Models.i18n.Get("building.complete", new object[]{"num", _nextBuilding.GetCompletionCoins().ToString("N0")}));
			
			double total = (_nextBuilding.dtEnd - _nextBuilding.dtStart).TotalSeconds;
			double progress = 1.0 - (remaining / total);
			string progressText = progress.ToString("P0");
			if(progressText != upgradeText.text)
			{
				upgradeText.text = progressText;
			}

			string countdownText = Utilities.FormatTime(remaining);
			if(countdownText != countdown.text)
			{
				countdown.text = countdownText;
			}
		}

		private void SetIcon()
		{
			Sprite iconSprite = _model.GetCon().iconTransparent;
			if(iconSprite != null)
			{
				icon.SetActive(true);
				icon.sprite = iconSprite;
			}
		}

		/// <summary>
		/// Chooses the bar content by building type; types not listed here hide the bar.
		/// </summary>
		private void SetAdditionalInfo()
		{
			switch(_model.type)
			{
				case "barracks":
					SetBattleUnitAdditional();
				break;
				case "defense":
					SetDefenseUnitAdditional();
				break;
				case "gym":
					SetGymAdditional();
				break;
				case "wall":
					SetWallAdditional();
				break;
				case "energy":
					SetEnergyAdditional();
				break;
				case "moneyDepot":
				case "arms":
				case "car":
				case "cig":
				case "tech":
					SetStorageAdditional();
					break;
				case "bar":
				case "betwin":
				case "garage":
				case "nightclub":
				case "shipping":
				case "tabledance":
				case "tattoo":
					SetProductionAdditional();
				break;
				default:
					additional.SetActive(false);
				break;
			}
		}

		private void SetAdditional(int current, int max, string text, bool isWarning)
		{
			// The bar is hidden for level 0 buildings, and its fill switches to the warning color
			// when isWarning is set.
			additional.SetActive(_model.level > 0);
			additional.maxValue = max;
			additional.value = current;
			additionalInfo.text = text;
			additional.fillRect.GetComponent<Image>().color = isWarning ? _warningColor : _defaultColor;
		}

		private void SetBattleUnitAdditional()
		{
			int current = UnitClass.BATTLE.GetUnitCount();
			int max = UnitClass.BATTLE.GetMaxUnitCount();
			string text = current.ToString("N0") + " | " + max.ToString("N0");

			// Warns when more units can still be recruited.
			SetAdditional(current, max, text, UnitClass.BATTLE.GetRecruitableUnitCount() > 0);
		}

		private void SetDefenseUnitAdditional()
		{
			int max = UnitClass.BATTLE.GetMaxUnitCount();
			SetAdditional(max, max, max.ToString("N0"), false);
		}

		private void SetGymAdditional()
		{
			int current = Models.town.trainingPointsSpent;
			int max = Models.town.trainingPointsTotal;
			string text = current + " | " + max;
			// Warns while training points remain unspent, for example 4 | 6.
			SetAdditional(current, max, text, current < max);
		}

		private void SetWallAdditional()
		{
			int current = _model.primaryEffect;
			int max = Models.con.buildings["wall"].maxLevel;
			string text = "+" + current + "%";

			SetAdditional(current, max, text, false);
		}

		private void SetEnergyAdditional()
		{
			float current = Models.town.GetEnergyLevel();
			string text = current.ToString("P0");
			
			// Energy is a fraction: 0.85 becomes 85 of 100 with text of about 85%, and it warns
			// because it is below 0.90.
			SetAdditional(Mathf.RoundToInt(current * 100), 100, text, current < 0.90);
		}

		private void SetStorageAdditional()
		{
			string resource = Models.con.buildings[_model.type].resource;
			int current = Models.town.wares[resource];
			int max = Models.town.maxWares[resource];
			string text = current.ToString("N0") + " | " + max.ToString("N0");
			// Warns once the stored amount reaches capacity.
			SetAdditional(current, max, text, current >= max);
		}

		private void SetProductionAdditional()
		{
			Wares.BuildingWares wares;
			// Production buildings absent from the wares model show no bar.
			if(!Models.wares.buildings.TryGetValue(_model.type, out wares))
			{
				additional.SetActive(false);
				return;
			}

			int current = wares.wares;
			int max = wares.maxWares;
			string text = current.ToString("N0") + " | " + max.ToString("N0");

			SetAdditional(current, max, text, current >= max);
		}

		public void OnLockPaneClick()
		{
			// Closes the build overlay before opening the outpost window for this shop, named
			// "outpost." plus the outpost tag.
			string shopTag = AOutpostSection.SHOP_TO_OUTPOST[_model.type];

			scene.ui.UiController.overlay.build.SlideOut();
			Window.Show("outpost." + shopTag);
		}
		
		public void OnUpgradeButtonClick()
		{
			if(!btnUpgrade.interactable || !btnUpgrade.gameObject.activeSelf)
			{
				return;
			}
			Sound.BUTTON.Play();

			// Picks the action matching the label Refresh set: finish a running upgrade for its
			// completion coins, buy-and-start after a coin confirmation, or upgrade directly when
			// no coins are needed.
			Town.NextEntry nextEntry = _model.GetNext();
			if(nextEntry != null)
			{
				Dialog.ConfirmBuy<DefaultResult>(nextEntry.GetCompletionCoins(), new FinishNext(nextEntry.nextID).SetButton(btnUpgrade));
			}
			else
			{
				int coins = BuyAndStart.GetCoinsForCost(_model.upgradeCosts) + Models.town.GetJobCoins();
				if(coins > 0)
				{
					Dialog.ConfirmBuy<DefaultResult>(coins, new BuyAndStartBuilding(_model.type).SetButton(btnUpgrade));
				}
				else
				{
					new UpgradeBuilding(_model.type).SetButton(btnUpgrade).Run();
				}
			}
		}
	}
}
