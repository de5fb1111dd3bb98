/*
 * Shows one town building as a card: its picture, name, level against the maximum, upgrade cost
 * and a type-specific fill bar. It also chooses what the upgrade button offers. Init sets the
 * building and Refresh rebuilds the card; after that, each town change swaps in the same building
 * type from the new town and refreshes again. While an upgrade runs, a registered timer calls
 * OnTick to update the progress and countdown. The timer is dropped on every refresh and on
 * disable. A click runs the action that matches the current state, asking to confirm a coin
 * purchase when coins are needed.
 */
using scene;
using scene.audio;
using System;
using UnityEngine;
using UnityEngine.UI;
using drataVio;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;

namespace prefabs {
	public class OutpostBuilding : MonoBehaviour {

		#region UI members

		public Button outpostButton;
		public Text titleText;
		public Image image;
		public Text levelText;
		public Transform upgradeImage;
		public Text upgradeText;
		public GameObject countdown;
		public Text countdownText;
		public GameObject costsContainer;
		public UpgradeResource money;
		public UpgradeResource time;
		public UpgradeButton2 btnUpgrade;
		public Slider additional;
		public Text additionalInfo;
		public Text requirementText;

		#endregion UI members
		
		#region Members

		/// <summary>
		/// Stays null until Init; OnTownChanged ignores events until then.
		/// </summary>
		private Town.Building _model;
		/// <summary>
		/// Set when an upgrade is under way; OnTick reads its start, end and completion coins from
		/// it.
		/// </summary>
		private Town.NextEntry _nextBuilding;
		private TimerController.Timer _timer;
		private Color _defaultColor = new Color32(0x01, 0xAD, 0xEF, 0xFF);
		private Color _warningColor = new Color32(0xC3, 0x5F, 0x5F, 0xFF);
		
		#endregion Members

		private void OnEnable() {
			ChangeEventSource<Town>.Changed += OnTownChanged;
		}

		private void OnDisable() {
			ChangeEventSource<Town>.Changed -= OnTownChanged;
			if (_timer != null) {
				TimerController.DeregisterTimer(_timer);
				_timer = null;
			}
		}
		
		/// <summary>
		/// Looks the building up by type in the new town, so the card always shows the latest copy
		/// of its building.
		/// </summary>
		private void OnTownChanged(object sender, ChangedArgs<Town> e) {
			if (_model != null) {
				_model = e.Now.buildings[_model.type];
				Refresh();
			}
		}
		
		public void Init(Town.Building model) {
			_model = model;
			Refresh();
		}

		/// <summary>
		/// The old timer is deregistered first, so repeated refreshes never leave a second timer
		/// ticking.
		/// </summary>
		private void Refresh() {
			if (_timer != null) {
				TimerController.DeregisterTimer(_timer);
				_timer = null;
			}

			var con = _model.GetCon();
			var nextBuilding = _model.GetNext();

			var maxLevel = con.maxLevel;

			image.sprite = con.image;
			titleText.text = _model.GetName();
			levelText.text = Models.i18n.Get("level") + " " + _model.level + " | ".Color("#878787") + maxLevel;
			money.SetValues(_model.upgradeCosts.money, Models.town.wares.money);
			if (time != null) {
				time.SetTime(_model.upgradeDuration);
			}
			
			SetAdditionalInfo();

			string requirements = null;
			
			// Only the first unmet requirement is reported. For example, a need for level 3 of a
			// building that is at level 2 yields that building's name, "level 3" and the missing
			// text.
			foreach (var e in _model.buildingRequirements) {
				if (Models.town.buildings[e.Key].level < e.Value) {
					string missingBuild = Models.i18n.Get(string.Format("building.{0}.name", e.Key));
					string level = Models.i18n.Get("level") + " " + e.Value;
					requirements = missingBuild + " " + level + " " + Models.i18n.Get("missing");
					break;
				}
			}
			
			// Resets to the default layout; the branches below then show or hide parts for their
			// case.
			countdown.SetActive(false);
			upgradeImage.SetActive(false);
			upgradeText.SetActive(false);
			costsContainer.SetActive(true);

			if (!string.IsNullOrEmpty(requirements)) {
				btnUpgrade.SetActive(false);
				costsContainer.SetActive(false);
				requirementText.SetActive(true);
				requirementText.text = requirements;
			}
			else {
				btnUpgrade.SetActive(true);
				requirementText.SetActive(false);

				// The coins combine job coins with the coins for the upgrade cost. Zero means the
				// upgrade starts without buying; otherwise the label shows the coin count.
				if (Models.town.MayUpgrade(_model)) {
					var coins = Models.town.GetJobCoins() + BuyAndStart.GetCoinsForCost(_model.upgradeCosts);
					if (coins == 0) {
						btnUpgrade.SetStyle(UpgradeButton2.Style.DEFAULT);
						btnUpgrade.SetLabel(Models.i18n.Get("outpost.buildings.start"));
					}
					else {
						btnUpgrade.SetStyle(UpgradeButton2.Style.COINS);
						btnUpgrade.SetLabel(Models.i18n.Get("outpost.buildings.buyAndStart", "num", coins.ToString("N0")));
					}
				}
				else {
					// When no upgrade is allowed: a running upgrade shows its countdown. With none
					// running, a level below the maximum throws, and at the maximum the button and
					// costs are hidden.
					if (nextBuilding != null) {
						_nextBuilding = nextBuilding;
						btnUpgrade.SetStyle(UpgradeButton2.Style.COINS);

						var remaining = (nextBuilding.dtEnd - App.ServerNow).TotalSeconds;
						// Called once right away, so the labels are filled before the timer's
						// first tick.
						OnTick(remaining);

						_timer = TimerController.RegisterTimer(nextBuilding.dtEnd, OnTick);

						costsContainer.SetActive(false);
						upgradeImage.SetActive(true);
						upgradeText.SetActive(true);
						countdown.SetActive(true);
					}
					else if (_model.level < maxLevel) {
						throw new InvalidOperationException("level = " + _model.level + ", maxLevel = " + maxLevel);
					}
					else {
						btnUpgrade.SetActive(false);
						costsContainer.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Progress is the elapsed share of the full duration. With 100 s from start to end and 25
		/// s left, 1 − 25/100 = 0.75, shown as 75 %. Each text is assigned only when it changes.
		/// </summary>
		private void OnTick(double remaining) {
			btnUpgrade.SetLabel(Models.i18n.Get("outpost.buildings.complete", "num", _nextBuilding.GetCompletionCoins().ToString("N0")));
			var upgradeDuration = (_nextBuilding.dtEnd - _nextBuilding.dtStart).TotalSeconds;
			var progress = 1d - remaining / upgradeDuration;
			var upgradeProgress = progress.ToString("P0");

			if (upgradeProgress != upgradeText.text) {
				upgradeText.text = upgradeProgress;
			}

			var remainingTime = Utilities.FormatTime(remaining);
			if (remainingTime != countdownText.text) {
				countdownText.text = remainingTime;
			}
		}
		
		/// <summary>
		/// Hides the bar and restores the default fill colour, then picks the bar content from the
		/// building type. Types not listed keep the bar hidden.
		/// </summary>
		private void SetAdditionalInfo() {
			additional.SetActive(false);
			additional.fillRect.GetComponent<Image>().color = _defaultColor;

			switch (_model.type) {
				case "arms":
				case "car":
				case "cig":
				case "tech":
					SetStorageAdditional();
					break;
				case "armsDepot":
				case "carDepot":
				case "cigDepot":
				case "techDepot":
					SetShelfAdditional();
					break;
				case "armsProduction":
				case "carProduction":
				case "cigProduction":
				case "techProduction":
					SetProductionAdditional();
					break;
				case "armsTransport":
				case "carTransport":
				case "cigTransport":
				case "techTransport":
					SetTransportAdditional();
					break;
			}
		}

		/// <summary>
		/// With invertWarning, the fill starts in the warning colour and switches to the default
		/// colour while current is below max. So 500 of 500 shows the warning colour, while 499 of
		/// 500, or the fixed 0 of 1, shows the default colour. The bar only appears once the
		/// building's level is above zero.
		/// </summary>
		private void SetAdditionalSlider(int current, int max, string text, bool invertWarning = false) {
			if (invertWarning) { additional.fillRect.GetComponent<Image>().color = _warningColor;}
			additional.SetActive(_model.level > 0);
			additional.maxValue = max;
			additional.value = current;
			additionalInfo.text = text;
			if (current < max) {additional.fillRect.GetComponent<Image>().color = invertWarning ? _defaultColor : _warningColor;}
		}
		
		private void SetProductionAdditional() {
			var text = Models.i18n.Get("outpost.resourceData.text", "prod", _model.primaryEffect.ToString("N0"));
			// A fixed 0 of 1 keeps the bar empty in the default colour; it only carries the
			// production text.
			SetAdditionalSlider(0, 1, text, true);
		}
		
		private void SetShelfAdditional() {
			Wares.BuildingWares buildingWares;
			// Without ware data for this depot, the bar stays hidden as SetAdditionalInfo left it.
			if (!Models.wares.buildings.TryGetValue(_model.type, out buildingWares)) return;
			
			additional.SetActive(_model.level > 0);

			var wares = buildingWares.wares;
			var maxWares = buildingWares.maxWares;
			var text = wares.ToString("N0") + " | " + maxWares.ToString("N0");
			
			SetAdditionalSlider(wares, maxWares, text, true);
		}

		private void SetTransportAdditional() {
			SetAdditionalSlider(0, 1, _model.primaryEffect.ToString("N0"), true);
		}
		
		private void SetStorageAdditional() {
			additional.SetActive(_model.level > 0);
			
			// Storage reads the town-wide stock of the building's configured resource, not
			// per-building wares.
			var resource = Models.con.buildings[_model.type].resource;

			var wares = Models.town.wares[resource];
			var maxWares = Models.town.maxWares[resource];
			var text = wares.ToString("N0") + " | " + maxWares.ToString("N0");
			
			SetAdditionalSlider(wares, maxWares, text, true);
		}
		
		/// <summary>
		/// Does nothing when the upgrade button is hidden or not interactable.
		/// </summary>
		public void OnOutpostBuildingClick() {
			if (!btnUpgrade.interactable || !btnUpgrade.gameObject.activeSelf) return;

			Sound.BUTTON.Play();
			
			var nextBuilding = _model.GetNext();
			// A running upgrade is finished for its completion coins. Otherwise the upgrade is
			// bought and started, or started directly when the same coin sum that Refresh computes
			// is zero.
			if (nextBuilding != null) {
				Dialog.ConfirmBuy<DefaultResult>(nextBuilding.GetCompletionCoins(), new FinishNext(nextBuilding.nextID).SetButton(outpostButton));
			}
			else {
				var coins = BuyAndStart.GetCoinsForCost(_model.upgradeCosts) + Models.town.GetJobCoins();
				if (coins > 0) {
					Dialog.ConfirmBuy<DefaultResult>(coins, new BuyAndStartBuilding(_model.type).SetButton(outpostButton));
				}
				else {
					new UpgradeBuilding(_model.type).SetButton(outpostButton).Run();
				}
			}
		}
	}
}
