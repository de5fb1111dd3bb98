/*
 * Drives one building in the town view: it shows the built model or the ruin, an upgrade icon with
 * progress text, hover and selection tinting of its renderers, and a wares or transport icon.
 * SetData sets the level and, when an upgrade is pending, registers a timer whose ticks write the
 * progress percentage and which is given ClearUpgradeInfo as a callback. infoText shows either the
 * level or the progress, and _nextBuilding decides which. The timer is deregistered on disable and
 * before any new upgrade info is applied.
 */
namespace drataVio.town {
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using models;
	using models.params_;
	using models.types;
	using scene;
	using scene.ui;
	using core;
	using tutorial;
	
	public class BuildingController : MonoBehaviour {
		
		public GameObject built;
		public GameObject ruin;
		public Image upgradingIcon;
		public WaresIcon waresIcon;
		public Text infoText;
		
		/// <summary>
		/// Non-null only while an upgrade is pending; text visibility and OnSecondTick depend on
		/// it.
		/// </summary>
		private Town.NextEntry _nextBuilding = null;
		
		//timer to show the progress of the running upgrade
		private TimerController.Timer _timer;
		
		private bool _selected;
		
		private bool _hovered;
		
		public List<Renderer> _renderers;
		
		void Awake() {
			_selected = false;
			_hovered = false;
		}
		
		void Start() {
			// Reapplies text visibility each time the building-level setting changes.
			Settings.BUILDING_LEVEL.Changed += delegate {
				SetInfoTextVisibility();
			};
		}
		
		void OnEnable() {
			SetInfoTextVisibility();
		}
		
		void OnDisable() {
			ClearTimer();
		}
		
		/// <summary>
		/// There are three cases: no upgrade with the setting on shows the level with a best-fit
		/// maximum of 60; a pending upgrade always shows the percentage with a maximum of 40;
		/// otherwise the text is hidden.
		/// </summary>
		private void SetInfoTextVisibility() {
			if (Settings.BUILDING_LEVEL.IsEnabled() && _nextBuilding == null) {
				infoText.SetActive(true);
				infoText.resizeTextMaxSize = 60;
			}
			else if (_nextBuilding != null) {
				infoText.SetActive(true);
				infoText.resizeTextMaxSize = 40;
			}
			else {
				infoText.SetActive(false);
			}
		}
		
		public void SetData(Town.Building building) {
			SetLevel(building.level);
			SetUpgradeInfo(building.GetNext());
			
			// The level is written only when no upgrade is pending, since the timer owns the text
			// then; level 0 leaves it empty.
			if (_nextBuilding == null) {
				infoText.text = building.level == 0 ? String.Empty : building.level.ToString();
			}
		}
		
		public void SetSimple(bool show) {
			// true maps to level 1 (built) and false to level 0 (ruin); any timer and upgrade
			// state are dropped.
			SetLevel(show ? 1 : 0);
			ClearTimer();
			ClearUpgradeInfo();
		}
		
		private void SetLevel(int level) {
			// Exactly one of built and ruin is active, and any level of 0 or below counts as a
			// ruin.
			built.SetActive(level > 0);
			ruin.SetActive(level <= 0);
		}
		
		private void SetUpgradeInfo(Town.NextEntry nextBuilding) {
			// Clearing first keeps at most one timer registered per building.
			ClearTimer();
			
			if (nextBuilding != null) {
				_nextBuilding = nextBuilding;
				upgradingIcon.SetActive(true);
				SetInfoTextVisibility();
				_timer = TimerController.RegisterTimer(
					nextBuilding.dtEnd,
					OnSecondTick,
					1,
					ClearUpgradeInfo
				);
			}
			else {
				ClearUpgradeInfo();
			}
		}
		
		private void ClearTimer() {
			if (_timer != null) {
				TimerController.DeregisterTimer(_timer);
				_timer = null;
			}
		}
		
		private void ClearUpgradeInfo() {
			_nextBuilding = null;
			upgradingIcon.SetActive(false);
			SetInfoTextVisibility();
		}
		
		/// <summary>
		/// Example: dtStart 10:00 and dtEnd 10:10 give 600 s; with 150 s remaining, progress is
		/// 0.75, shown through "P0" as a whole culture-formatted percentage such as "75 %". The
		/// text is assigned only when it changes.
		/// </summary>
		private void OnSecondTick(double remaining) {
			if (_nextBuilding == null) {
				// A tick after the upgrade info was cleared is treated as an invalid state.
				throw new InvalidOperationException("OnSecondTick(" + remaining + ") w/ _nextBuilding = " + _nextBuilding + ", _timer = " + _timer);
			}
			
			var totalSeconds = (_nextBuilding.dtEnd - _nextBuilding.dtStart).TotalSeconds;
			var progress = 1 - (remaining / totalSeconds);
			var newText = progress.ToString("P0");
			
			if (newText != infoText.text) {
				infoText.text = newText;
			}
		}
		
		/// <summary>
		/// Hover, Unhover, Select and Unselect return early when the flag already has the requested
		/// value, so UpdateShader runs only on a real change.
		/// </summary>
		public void Hover() {
			if (_hovered) {
				return;
			}
			 
			_hovered = true;
			
			UpdateShader();
		}
		
		public void Unhover() {
			if (!_hovered) {
				return;
			}
			
			_hovered = false;
			
			UpdateShader();
		}
		
		public void Select() {
			if (_selected) {
				return;
			}
			
			_selected = true;
			
			UpdateShader();
		}
		
		public void Unselect() {
			if (!_selected) {
				return;
			}
			
			_selected = false;
			
			UpdateShader();
		}
		
		/// <summary>
		/// Accessing renderer.material gives each renderer its own material instance, which is why
		/// the names carry " (Instance)". Those two materials only get a tint: selection wins over
		/// hover, then the group color, then the default color. Every other material switches
		/// between the unlit and diffuse shaders, and its color is set only while it is selected or
		/// hovered.
		/// </summary>
		private void UpdateShader() {
			foreach (Renderer renderer in _renderers) {
				
				
				if (renderer.material.name == "individual_color__individual_color (Instance)" || renderer.material.name == "EXTRAOBJ_ind (Instance)") {
					if (_selected) {
						renderer.material.color = TownController.selectedColor;
					}
					else if (_hovered) {						
						renderer.material.color = TownController.hoveredColor;
					}
					else {
						//get group color
						if (Models.user.hasGroup) {
							Group group = Models.group;
							// The second dot-separated part of group.image is parsed as an index
							// into groupColors; an image name without a dot or with a non-numeric
							// part throws.
							var imageInfo = group.image.Split('.');
							Color32 groupColor = TownController.groupColors[int.Parse(imageInfo[1])];
							
							renderer.material.color = groupColor;
						}
						else {
							renderer.material.color = TownController.groupDefaultColor;
						}
					}
						
				}
				else {
					// When neither flag is set, only the shader changes and the color keeps its
					// last value.
					renderer.material.shader = _selected || _hovered ? Shader.Find("Unlit/Transparent Color") : Shader.Find("Mobile/Diffuse");
					
					if (_selected) {
						renderer.material.color = TownController.selectedColor;
					}
					else if (_hovered) {
						renderer.material.color = TownController.hoveredColor;
					}
				}
			}
		}
		
		/// <summary>
		/// Example: with maxProduction 500 the icon appears once stored wares exceed 5 (1%). Its
		/// rotation follows the building's wares, and its color follows the town's stock against
		/// capacity.
		/// </summary>
		public void AdjustWaresIcon(string buildingType) {
			if (waresIcon == null) {
				// Only buildings with an assigned waresIcon may call this.
				throw new ArgumentException("buildingType = " + buildingType + " doesn't have a waresIcon");
			}
			
			var resourceType = Models.con.buildings[buildingType].resource;
			var maxProduction = Models.town.maxProduction[resourceType];
			var buildingWares = Models.wares.buildings[buildingType];
			
			waresIcon.SetActive(buildingWares.wares > 0.01 * maxProduction);
			waresIcon.AdjustRotation(buildingWares);
			waresIcon.AdjustColor(Models.town.wares[resourceType], Models.town.maxWares[resourceType]);
			
			if (GameController.instance.town.gameObject.activeSelf && buildingWares.wares > 0.01 * maxProduction) {
				// Runs at once if the UI is initialized, otherwise after the first user update,
				// and only while the town object is active.
				UiController.InitializedEvent += delegate {
					UiController.overlay.feedback.AddTutorialStep(Tutorial.TransferWaresStep()).Show();
				};
			}
		}
		
		/// <summary>
		/// Reuses waresIcon, showing it only while the transport is unloading and coloring it by
		/// the town's stock of that ware against its maximum.
		/// </summary>
		public void AdjustTransportIcon(string buildingType, Map.Transport transport) {
			if (waresIcon == null) {
				throw new ArgumentException("buildingType = " + buildingType + " doesn't have a transportIcon");
			}
			
			var resourceType = transport.wareType;
			
			waresIcon.SetActive(transport.IsUnloading());
			waresIcon.AdjustColor(Models.town.wares[resourceType], Models.town.maxWares[resourceType]);
		}
	}
}
