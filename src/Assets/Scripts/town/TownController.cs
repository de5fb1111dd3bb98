/*
 * Keeps the building and decoration objects in line with the models. In own-town mode, each Town,
 * User, Wares or Map change event runs ShowOwnTown, which fills every BuildingController from
 * Town.buildings, resets the wares and transport icons and activates decorations. VisitTown
 * switches to visiting mode: Refresh then does nothing, and ShowVisitedTown shows only the owner's
 * built buildings with all icons hidden. ExitTown restores own mode and then runs the callbacks.
 * Update turns a single tap or a mouse press into a raycast, and ProcessTouch gives wares icons
 * priority, then full buildings, then selection with the building menu.
 */
namespace drataVio.town {
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using models;
	using models.profiles;
	using scene.ui;
	using core;
	
	/// <summary>
	/// The 3-D town: one BuildingController per building type (its GameObject is named after the type), the town
	/// decorations (children of <see cref="decorations"/>, named after the decoration id) and the taps on them.
	/// Shows the own town, or - while visiting - the town of another player.
	/// </summary>
	public class TownController : MonoBehaviour {
		
		public static Color selectedColor = new Color32(255, 196, 0, 255);
		public static Color hoveredColor = new Color32(255, 232, 150, 255);
		public static Color groupDefaultColor = new Color32(150, 150, 150, 255);
		
		// indexed by the middle layer of the group logo (1..8, see LogoLayerSelector)
		public static Color32[] groupColors = {
			new Color32(150, 150, 150, 255),
			new Color32(195, 45, 45, 255),
			new Color32(225, 125, 20, 255),
			new Color32(230, 200, 30, 255),
			new Color32(0, 170, 61, 255),
			new Color32(20, 160, 180, 255),
			new Color32(40, 80, 200, 255),
			new Color32(130, 60, 190, 255),
			new Color32(60, 60, 60, 255)
		};
		
		// a touch that moved further than this (pixels) is a swipe of the camera, not a tap
		private const float TAP_DISTANCE = 100.0f;
		
		public CameraController cameraController;
		public GameObject decorations;
		
		/// <summary>
		/// Filled once on first access and then cached.
		/// </summary>
		private Dictionary<string, BuildingController> _buildings;
		private BuildingController _selected;
		/// <summary>
		/// While false, Update ignores all input.
		/// </summary>
		private bool _interactionAllowed = true;
		
		private bool _visiting;
		private IUserProfileable _owner;
		private Action _onVisited;
		private Action _onExit;
		
		/// <summary>
		/// Stored when a touch begins and compared with its later phases to tell a tap from a
		/// swipe.
		/// </summary>
		private Vector2 _touchStartPos;
		
		private Dictionary<string, BuildingController> buildings {
			get {
				if (_buildings == null) {
					_buildings = new Dictionary<string, BuildingController>();
					// Includes inactive children; a duplicate GameObject name keeps the last
					// controller found.
					foreach (BuildingController building in GetComponentsInChildren<BuildingController>(true)) {
						_buildings[building.name] = building;
					}
				}
				return _buildings;
			}
		}
		
		void OnEnable() {
			// Subscribed only while enabled, so a disabled town is not redrawn.
			ChangeEventSource<Town>.Changed += OnTownChanged;
			ChangeEventSource<User>.Changed += OnUserChanged;
			ChangeEventSource<Wares>.Changed += OnWaresChanged;
			ChangeEventSource<Map>.Changed += OnMapChanged;
		}
		
		void OnDisable() {
			ChangeEventSource<Town>.Changed -= OnTownChanged;
			ChangeEventSource<User>.Changed -= OnUserChanged;
			ChangeEventSource<Wares>.Changed -= OnWaresChanged;
			ChangeEventSource<Map>.Changed -= OnMapChanged;
			// Disabling also clears the selection highlight.
			Unselect();
		}
		
		private void OnTownChanged(object sender, ChangedArgs<Town> args) {
			Refresh();
		}
		
		private void OnUserChanged(object sender, ChangedArgs<User> args) {
			Refresh();
		}
		
		private void OnWaresChanged(object sender, ChangedArgs<Wares> args) {
			Refresh();
		}
		
		private void OnMapChanged(object sender, ChangedArgs<Map> args) {
			Refresh();
		}
		
		/// <summary>The user whose town is shown: the own user, or the visited one (null for a town without owner).</summary>
		public IUserProfileable GetOwner() {
			// While visiting, this returns whatever owner was passed, which may be null.
			return _visiting ? _owner : Models.user;
		}
		
		/// <summary>
		/// Shows the town of owner (its built buildings and decorations) until ExitTown. When the visit ends, onExit
		/// and then onVisited are run (e.g. restore the HUD, then go back to the page the visit started from).
		/// </summary>
		public void VisitTown(IUserProfileable owner, Action onVisited = null, Action onExit = null) {
			_visiting = true;
			_owner = owner;
			_onVisited = onVisited;
			_onExit = onExit;
			
			Unselect();
			HideBuildingMenu();
			cameraController.IgnoreLayer(CameraController.IGNORE_DURING_VISIT_LAYER);
			
			// The fields must be set before this call, because ShowVisitedTown reads _owner.
			ShowVisitedTown();
		}
		
		public void ExitTown() {
			// The callbacks are copied and the fields cleared before either runs, so a callback
			// that starts a new visit keeps its own state.
			Action onVisited = _onVisited;
			Action onExit = _onExit;
			
			_visiting = false;
			_owner = null;
			_onVisited = null;
			_onExit = null;
			
			cameraController.UnignoreLayer(CameraController.IGNORE_DURING_VISIT_LAYER);
			// _visiting is already false here, so the own town is redrawn before the callbacks
			// run.
			Refresh();
			
			if (onExit != null) {
				onExit();
			}
			
			if (onVisited != null) {
				onVisited();
			}
		}
		
		public void AllowInteraction(bool allow) {
			_interactionAllowed = allow;
			
			// Disabling clears the selection and the menu; enabling again does not bring them
			// back.
			if (!allow) {
				Unselect();
				HideBuildingMenu();
			}
		}
		
		private void Refresh() {
			// Model changes during a visit are ignored; ExitTown redraws the own town afterwards.
			if (_visiting) {
				return;
			}
			
			ShowOwnTown();
		}
		
		private void ShowOwnTown() {
			Town town = Models.town;
			// Without a loaded town the objects keep their current state.
			if (town == null || town.buildings == null) {
				return;
			}
			
			foreach (KeyValuePair<string, BuildingController> entry in buildings) {
				Town.Building building;
				if (town.buildings.TryGetValue(entry.Key, out building)) {
					entry.Value.SetData(building);
				}
				else {
					// Building types the town does not contain get SetSimple(false).
					entry.Value.SetSimple(false);
				}
			}
			
			RefreshWaresIcons();
			
			User user = Models.user;
			// Without a loaded decoration inventory, ShowDecorations receives null and hides every
			// decoration.
			ShowDecorations(user != null && user.townDecorationInventory != null ? user.townDecorations : null);
		}
		
		private void ShowVisitedTown() {
			List<string> builtBuildings = _owner == null ? null : _owner.builtBuildings;
			
			foreach (KeyValuePair<string, BuildingController> entry in buildings) {
				// A null list of built buildings puts every building in SetSimple(false).
				entry.Value.SetSimple(builtBuildings != null && builtBuildings.Contains(entry.Key));
				
				if (entry.Value.waresIcon != null) {
					entry.Value.waresIcon.SetActive(false);
				}
			}
			
			ShowDecorations(_owner == null ? null : _owner.townDecorations);
		}
		
		private void RefreshWaresIcons() {
			foreach (BuildingController building in buildings.Values) {
				if (building.waresIcon != null) {
					// Every icon is hidden first; only buildings that pass the checks below can be
					// adjusted again.
					building.waresIcon.SetActive(false);
				}
			}
			
			Town town = Models.town;
			Wares wares = Models.wares;
			// town is non-null here because ShowOwnTown returns earlier without one.
			if (wares != null && wares.buildings != null && town.maxProduction != null && Models.con != null) {
				foreach (string type in wares.buildings.Keys) {
					BuildingController building;
					Constants.Building con;
					if (!buildings.TryGetValue(type, out building) || building.waresIcon == null) {
						continue;
					}
					// A building gets a wares icon only when its resource has an entry in the
					// town's maxProduction.
					if (!Models.con.buildings.TryGetValue(type, out con) || !town.maxProduction.ContainsKey(con.resource)) {
						continue;
					}
					building.AdjustWaresIcon(type);
				}
			}
			
			Map map = Models.map;
			if (map != null && map.transports != null) {
				foreach (Map.Transport transport in map.transports.Values) {
					BuildingController building;
					// A transport's ware type is mapped to its shop building; transports without a
					// ware type are skipped.
					string shop = transport.wareType == null ? null : prefabs.AOutpostSection.WARETYPE_TO_SHOP[transport.wareType];
					if (shop == null || !buildings.TryGetValue(shop, out building) || building.waresIcon == null) {
						continue;
					}
					// This runs after the wares loop, so a shop handled there may be adjusted
					// again here.
					building.AdjustTransportIcon(shop, transport);
				}
			}
		}
		
		private void ShowDecorations(List<int> active) {
			foreach (GameObject decoration in decorations.Children()) {
				int id;
				// A child named "17" is shown only while 17 is in the list; children whose names
				// are not numbers are always hidden.
				decoration.SetActive(active != null && int.TryParse(decoration.name, out id) && active.Contains(id));
			}
		}
		
		// touch
		void Update() {
			// No taps are handled during a visit or while interaction is disallowed.
			if (!_interactionAllowed || _visiting) {
				return;
			}
			
			if (Input.touchCount == 1) {
				Touch touch = Input.GetTouch(0);
				if (touch.phase == TouchPhase.Began) {
					// Every later phase of the same touch is then measured against this start
					// point.
					_touchStartPos = touch.position;
				}
				else if (Utilities.IsNonUIClick() && Vector2.Distance(_touchStartPos, touch.position) < TAP_DISTANCE) {
					ProcessTouch(touch.position);
				}
			}
			else if (Input.touchCount == 0 && Input.GetMouseButtonDown(0) && !Utilities.IsPointerOverUIObject()) {
				ProcessTouch(Input.mousePosition);
			}
		}
		
		private void ProcessTouch(Vector2 pos) {
			Ray ray = cameraController.camera.ScreenPointToRay(pos);
			RaycastHit hit;
			
			BuildingController building = null;
			WaresIcon waresIcon = null;
			// Only the first collider hit counts; its parents are searched for an icon or a
			// building.
			if (Physics.Raycast(ray, out hit)) {
				waresIcon = hit.transform.GetComponentInParent<WaresIcon>();
				building = hit.transform.GetComponentInParent<BuildingController>();
			}
			
			// An icon sits on top of its building, so its click wins.
			if (waresIcon != null) {
				waresIcon.OnClick();
				return;
			}
			
			// A tap on empty ground, or on a building this town does not map, clears the selection
			// and the menu.
			if (building == null || !buildings.ContainsValue(building)) {
				Unselect();
				HideBuildingMenu();
				return;
			}
			
			string type = building.name;
			// When a building is full, tapping it acts on the icon instead of opening the menu.
			if (IsWaresIconFull(building, type)) {
				building.waresIcon.OnClick();
				return;
			}
			
			Select(building);
			UiController.headUpDisplay.ShowBuildingMenu(type);
		}
		
		// the building's wares icon is shown and the building holds as many wares as it can
		private static bool IsWaresIconFull(BuildingController building, string type) {
			// A hidden icon never counts as full.
			if (building.waresIcon == null || !building.waresIcon.gameObject.activeSelf) {
				return false;
			}
			
			Wares.BuildingWares buildingWares;
			return Models.wares != null && Models.wares.buildings != null
				&& Models.wares.buildings.TryGetValue(type, out buildingWares)
				&& buildingWares.wares >= buildingWares.maxWares;
		}
		
		private void Select(BuildingController building) {
			// Selecting the already selected building just calls Select on it again, without an
			// Unselect first.
			if (_selected != null && _selected != building) {
				_selected.Unselect();
			}
			
			_selected = building;
			_selected.Select();
		}
		
		private void Unselect() {
			if (_selected != null) {
				_selected.Unselect();
				_selected = null;
			}
		}
		
		private static void HideBuildingMenu() {
			// The head-up display may be missing, for example during disable, so this checks it
			// first.
			if (UiController.headUpDisplay != null) {
				UiController.headUpDisplay.HideBuildingMenu();
			}
		}
	}
}
