namespace prefabs {
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using drataVio.core;
	using drataVio.models;
	using scene.audio;
	using scene.ui;
	
	/// <summary>
	/// The menu the head-up display shows for the building the player tapped in town:
	/// its name and level, a button to its upgrade page and, where the building has one, a button to what it does.
	/// </summary>
	public class BuildingMenu : MonoBehaviour {
		
		public Text title;
		public Text level;
		public Button btnAction;
		
		private string _type;
		
		void OnEnable() {
			ChangeEventSource<Town>.Changed += OnTownChanged;
		}
		
		void OnDisable() {
			ChangeEventSource<Town>.Changed -= OnTownChanged;
		}
		
		public void Show(string buildingType) {
			_type = buildingType;
			gameObject.SetActive(true);
			Refresh();
		}
		
		public void Hide() {
			gameObject.SetActive(false);
		}
		
		public void OnUpgradeClicked() {
			// Copied to a local so the page gets the type clicked, even if _type changes before
			// the callback runs.
			string type = _type;
			Sound.BUTTON.Play();
			// The menu closes before the page opens.
			Hide();
			Window.Show<BuildingUpgradePage>("buildingUpgrade", page => page.type = type);
		}
		
		public void OnActionClicked() {
			Action action = GetAction(_type);
			if (action == null) {
				return;
			}
			
			Sound.BUTTON.Play();
			Hide();
			action();
		}
		
		private void OnTownChanged(object sender, ChangedArgs<Town> args) {
			// Town changes before the first Show have no building to display.
			if (_type != null) {
				Refresh();
			}
		}
		
		private void Refresh() {
			Town.Building building = Models.town.buildings[_type];
			title.text = building.GetName();
			level.text = Models.i18n.Get("buildingUpgrade.level") + ": " + building.level;
			// The action button only shows when the building has an action, i.e. it is built.
			btnAction.gameObject.SetActive(GetAction(_type) != null);
		}
		
		/// <summary>
		/// What the building does, once built: barracks and defense recruit units (RecruitUnitsPage, tagged with the building type),
		/// the gym trains them, the church leads to the groups, a trade-ware depot to its outpost.
		/// </summary>
		private static Action GetAction(string type) {
			// Buildings at level 0 or below have no action yet.
			if (Models.town.buildings[type].level <= 0) {
				return null;
			}
			
			switch (type) {
				case "barracks":
				case "defense":
					// The building type doubles as the window tag.
					return () => Window.Show(type);
				case "gym":
					return () => UiController.overlay.ShowFullscreen("training");
				case "church":
					return () => UiController.overlay.ShowFullscreen("group");
				default:
					if (AOutpostSection.SHOP_TO_OUTPOST.ContainsKey(type)) {
						return () => Window.Show("outpost." + AOutpostSection.SHOP_TO_OUTPOST[type]);
					}
					return null;
			}
		}
	}
}
