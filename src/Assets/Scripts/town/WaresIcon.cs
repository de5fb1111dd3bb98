namespace drataVio.town {
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;
	using models;
	using scene;
	using scene.audio;
	using core;
	using core.actions;
	
	/// <summary>
	/// The icon above a building: the wares a production building holds for collection (its gauge turns with the
	/// building's fill), or a transport that waits to be unloaded. Its colour runs from green to red as the town's
	/// storage of that ware fills up. A tap collects the wares (TransferWares) or opens the outpost's transport.
	/// </summary>
	public class WaresIcon : MonoBehaviour {
		
		// a full gauge has turned this far (degrees)
		private const float GAUGE_ANGLE = 180.0f;
		
		private static readonly Color EMPTY_STORAGE_COLOR = new Color32(0, 170, 61, 255);
		private static readonly Color FULL_STORAGE_COLOR = new Color32(195, 95, 95, 255);
		
		public Transform gauge;
		public Image background;
		
		private bool _transferring;
		
		public void AdjustRotation(Wares.BuildingWares buildingWares) {
			// maxWares 0 counts as full. For example 3 of 12 wares turns the gauge by 45 degrees;
			// overfull stops at GAUGE_ANGLE.
			float fill = buildingWares.maxWares > 0 ? (float)buildingWares.wares / buildingWares.maxWares : 1.0f;
			gauge.localRotation = Quaternion.Euler(0, 0, -GAUGE_ANGLE * Mathf.Clamp(fill, 0.0f, 1.0f));
		}
		
		public void AdjustColor(int wares, int maxWares) {
			// For example 6 of 8 gives a colour three quarters of the way from green to red;
			// maxWares 0 gives red.
			float fill = maxWares > 0 ? (float)wares / maxWares : 1.0f;
			background.color = Color.Lerp(EMPTY_STORAGE_COLOR, FULL_STORAGE_COLOR, Mathf.Clamp(fill, 0.0f, 1.0f));
		}
		
		public void OnClick() {
			// Blocks a second request while a transfer is still running.
			if (!gameObject.activeSelf || _transferring) {
				return;
			}
			
			BuildingController building = GetComponentInParent<BuildingController>();
			if (building == null) {
				return;
			}
			
			string type = building.name;
			if (Models.wares != null && Models.wares.buildings != null && Models.wares.buildings.ContainsKey(type)) {
				CollectWares(type);
				return;
			}
			
			Map.Transport transport = Models.map.transports.Values
				.FirstOrDefault(t => t.IsUnloading() && prefabs.AOutpostSection.WARETYPE_TO_SHOP[t.wareType] == type);
			if (transport != null) {
				prefabs.Window.Show<prefabs.OutpostPage>("outpost." + transport.wareType, page => page.SetInitialSection("transport"));
			}
		}
		
		private void CollectWares(string type) {
			string resource = Models.con.buildings[type].resource;
			
			if (Models.town.IsStorageFull(resource)) {
				Dialog.Show(Models.i18n.Get("town.storage.full.title"), Models.i18n.Get("town.storage.full.text", new object[] {
					"resourcename", Models.i18n.Get(resource)
				}));
				return;
			}
			
			// Read before the request, so the animation shows only the amount gained; origin is
			// the screen point at the moment of the tap.
			int before = Models.town.wares[resource];
			Vector2 origin = GameController.instance.town.cameraController.camera.WorldToScreenPoint(transform.position);
			
			_transferring = true;
			new TransferWares(type).Run(
				delegate(DefaultResult result) {
					_transferring = false;
					Sound.TRANSFER_WARES.Play();
					TransferWaresAni.Animate(resource, Models.town.wares[resource] - before, origin);
				},
				delegate(DefaultResult result) {
					// The flag is cleared on failure too, or the icon would stay locked.
					_transferring = false;
				}
			);
		}
	}
}
