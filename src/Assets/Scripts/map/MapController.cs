/*
 * Drives the world map. Awake gathers the region controllers and indexes the transport paths,
 * icons and path displays by name. Map and Group model changes recolour regions and sectors,
 * Update moves transport icons about once a second, and screen touches become raycasts whose hit
 * tag picks a zoom, sector panel, window or dialog. _iterationRegion, the region for the user's
 * current iteration, is set only by UpdateIterationCount. Update, the sector touch branch and
 * zooming dereference it, so a Map change must have arrived before they run.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using drataVio.core;
using drataVio.models;
using drataVio.models.profiles;
using scene;
using drataVio.tutorial;

namespace drataVio.map
{
	public class MapController : MonoBehaviour
	{
		public GameObject regionContainer;
		public GroupWarRegionController _groupWarRegion;
		public Renderer _userRegion;
		public CameraController camera = null;
		public RegionDetails regionMarker = null;
		public SectorDetails sectorDetails = null;
		public prefabs.FeedbackController feedback;
		public GameObject transportIcons = null;
		public GameObject transportPaths = null;
		public GameObject transportPathDisplays = null;

		private List<RegionController> _regions;
		private RegionController _iterationRegion = null;
		/// <summary>
		/// Keyed by iTweenPath.pathName, which PlaceTransports matches against a transport's
		/// outpostID turned into a string.
		/// </summary>
		private Dictionary<string, iTweenPath> _transportPaths;
		/// <summary>
		/// Keyed by child name: a ware type, and the same name plus "Empty" for the icon shown on
		/// return trips.
		/// </summary>
		private Dictionary<string, GameObject> _transportIcons;
		private Dictionary<string, GameObject> _transportPathDisplays;
		/// <summary>
		/// Starts at default(DateTime), so the first Update places transports at once.
		/// </summary>
		private DateTime _lastTransportUpdate;

		// Use this for initialization
		void Awake()
		{
			// Get all regions
			_regions = regionContainer.Children().Select(x => x.GetComponent<RegionController>()).ToList();
			_userRegion.material.color = MapColors.userRegion;

			// ToDictionary throws if two children share a key, so path names and child names under
			// each container must be unique.
			_transportPaths = transportPaths.Children().Select(x => x.GetComponent<iTweenPath>()).ToDictionary(x => x.pathName);
			_transportIcons = transportIcons.Children().Select(x => x.gameObject).ToDictionary(x => x.name);
			_transportPathDisplays = transportPathDisplays.Children().Select(x => x.gameObject).ToDictionary(x => x.name);
		}

		void OnEnable()
		{
			// Once the UI is initialized, reset the camera above the map's origin, hide sector
			// views and zoom fully out.
			scene.ui.UiController.InitializedEvent += delegate
			{
				ResetViewport();
				camera.FocusPoint(transform.TransformPoint(new Vector3(0, 10, 0)), CameraController.MAX_FIELD_OF_VIEW);
			};
			// Adding to Changed calls the handler at once if the model already holds data, so the
			// map is coloured as soon as it is enabled.
			models.Map.Changed += OnMapChanged;
			models.Group.Changed += OnGroupChanged;
		}

		void OnDisable()
		{
			models.Map.Changed -= OnMapChanged;
			models.Group.Changed -= OnGroupChanged;
		}

		public void OnMapChanged(object sender, ChangedArgs<models.Map> args)
		{
			// Recolouring must run first because it chooses _iterationRegion, whose sectors are
			// refreshed next.
			UpdateIterationCount();
			_iterationRegion.UpdateSectors();
		}

		public void OnGroupChanged(object sender, ChangedArgs<models.Group> args)
		{
			if (args.Now.groupWar == null)
			{
				_groupWarRegion.HideSectors();
			}
			else
			{
				_groupWarRegion.UpdateSectors();
			}
		}

		/// <summary>
		/// For each transport, looks up its path, icon and path display, swaps to the "Empty" icon
		/// on return trips, and places the icon along the path by trip time. A key missing from any
		/// lookup throws KeyNotFoundException.
		/// </summary>
		void PlaceTransports()
		{
			foreach (var current in models.Models.map.transports.Values)
			{
				iTweenPath path = _transportPaths[current.outpostID.ToString()];
				GameObject icon = _transportIcons[current.wareType];
				GameObject pathDisplay = _transportPathDisplays[current.outpostID.ToString()];

				pathDisplay.SetActive(current.IsMoving());

				if (current.IsReturn())
				{
					icon.SetActive(false);
					icon = _transportIcons[current.wareType + "Empty"];
					icon.SetActive(true);
				}
				else
				{
					_transportIcons[current.wareType + "Empty"].SetActive(false);
				}

				// With no end time the transport is not travelling, so its icon shows only while
				// unloading and is parked at the path's end (1).
				if (!current.dtEnd.HasValue)
				{
					icon.SetActive(current.IsUnloading());
					if (current.IsUnloading())
					{
						icon.PutOnPath(path.nodes.ToArray(), 1f);
					}
					continue;
				}

				// Fraction of the trip still remaining: a 600-second trip with 360 seconds left
				// gives 0.6. dtStart must have a value here or .Value throws.
				float currentPosition = (float)((current.dtEnd.Value - App.ServerNow).TotalSeconds / (current.dtEnd.Value - current.dtStart.Value).TotalSeconds);
				icon.SetActive(currentPosition > 0 && currentPosition < 1);

				// At or beyond either end the icon was just hidden and is not moved.
				if (currentPosition <= 0 || currentPosition >= 1)
					continue;

				// Outbound trips invert the fraction, so 0.6 remaining becomes 0.4 along the path.
				// Return trips keep the remaining fraction, so the icon moves back toward 0.
				if (!current.IsReturn())
				{
					currentPosition = 1 - currentPosition;
				}

				icon.PutOnPath(path.nodes.ToArray(), currentPosition);
			}
		}

		void Update()
		{
			// Keeps the region marker over the current region in screen space every frame.
			regionMarker.transform.position = Camera.main.WorldToScreenPoint(_iterationRegion.transform.position);
			// Throttled to about once per second of server time.
			if ((App.ServerNow - _lastTransportUpdate).TotalMilliseconds > 1000)
			{
				PlaceTransports();
				_lastTransportUpdate = App.ServerNow;
			}
		}

		private void UpdateIterationCount()
		{
			// Zero-based position of the user's iteration within one map cycle. With
			// ITERATIONS_PER_MAP of 10, for example, iteration 13 gives (13-1)%10 = 2: regions
			// sorted 0 and 1 are conquered and sort 2 is current.
			int iterationIndex = (models.Models.user.iteration - 1) % models.Map.ITERATIONS_PER_MAP;

			foreach (RegionController region in _regions)
			{
				// Unlocked outposts take precedence over the sort-based modes.
				if (region.isUnlockedOutpost)
				{
					region.SetDisplayMode(RegionDisplayMode.CONQUERED_OUTPOST);
					continue;
				}

				if (region.sort >= 0 && region.sort < iterationIndex)
				{
					// This is a previously conquered region
					region.SetDisplayMode(RegionDisplayMode.CONQUERED);
				}
				else if (region.sort == iterationIndex)
				{
					// This is the current (unlocked) region
					region.SetDisplayMode(RegionDisplayMode.CURRENT);
					// Region names are looked up one-based, hence sort + 1.
					regionMarker.SetRegion(models.Models.map.GetRegionName(region.sort + 1));
					_iterationRegion = region;
				}
				else if (region.isOutpost)
				{
					region.SetDisplayMode(RegionDisplayMode.OUTPOST);
				}
				else
				{
					region.SetDisplayMode(RegionDisplayMode.DEFAULT);
				}
			}

			_groupWarRegion.SetDisplayMode(RegionDisplayMode.GROUP);
		}

		/// <summary>
		/// Casts a ray from the touched screen point for up to 11 world units and dispatches on the
		/// tag of the collider it hits. If nothing is hit within that range, the touch is ignored.
		/// </summary>
		public void ProcessTouch(Vector2 pos)
		{
			Ray ray = Camera.main.ScreenPointToRay(pos);
			RaycastHit hit;

			if(!Physics.Raycast(ray, out hit, 11f)) return;

			switch (hit.transform.tag)
			{
				case "groupWarRegion":

					var groupWarRegion = hit.transform.parent.GetComponent<GroupWarRegionController>();

					// start GW section tutorial here
					feedback.AddTutorialStep(Tutorial.GroupWarSectorSoloStep());
					// Both tutorial steps are queued before the group checks, so they are added
					// whether or not the user has a group.
					feedback.AddTutorialStep(Tutorial.GroupWarSectorGroupedStep()).Show();

					if (models.Models.user.hasGroup)
					{
						if (models.Models.group.groupWar != null)
						{
							var regionRenderer = hit.transform.GetComponent<Renderer>();
							// Centres the camera over the region at height 10 with the narrowest
							// field of view, which is the closest zoom.
							camera.FocusPoint(new Vector3(regionRenderer.bounds.center.x, 10, regionRenderer.bounds.center.z), CameraController.MIN_FIELD_OF_VIEW);
							ShowRegionDetails(groupWarRegion);
						}
						else
						{
							prefabs.Window.Show("groupWarRegistration");
						}

					}

					break;

				case "userRegion":

					GameController.instance.ShowTown();

					break;

				case "groupWarSector":

					// we don't need to identify which region was pressed,
					// since the sectors we display, define which region they are part of
					int sectorIndex = _groupWarRegion.GetSectorIndex(hit.transform.gameObject);
					ShowGroupWarSectorDetails(sectorIndex);

					break;

				case "region":
					var region = hit.transform.parent.GetComponent<RegionController>();

					// The marker is hidden for any region tap. Most of the other branches show it
					// again through HideRegionDetails.
					regionMarker.Hide();

					if (region.isCurrentIteration)
					{
						var regionRenderer = hit.transform.GetComponent<Renderer>();
						camera.FocusPoint(new Vector3(regionRenderer.bounds.center.x, 10, regionRenderer.bounds.center.z), CameraController.MIN_FIELD_OF_VIEW);

						prefabs.Window.Hide(true);

						ShowRegionDetails(region);
					}
					else if (region.isUnlockedOutpost)
					{
						HideRegionDetails();
						prefabs.Window.Show<prefabs.OutpostPage>(region.getOutpostTag(), page => page.SetInitialSection("transport"));
					}
					else if (region.isOutpost)
					{
						HideRegionDetails();
						Dialog.Show(models.Models.i18n.Get("map.outpost.title"), models.Models.i18n.Get("map.outpost.text"));
					}
					else if (_iterationRegion != null)
					{
						HideRegionDetails();
						prefabs.Window.Hide(true);
					}

					// Any region tap also closes the group-war sector view.
					HideGroupWarRegionDetails();
					break;

				case "sector":
					// IndexOf gives -1 when the hit object is not one of the current region's
					// sectors, and that case is ignored.
					int sectorId = _iterationRegion.GetSectorIndex(hit.transform.gameObject);
					if (sectorId != -1)
					{
						ShowSectorDetails(sectorId);
					}
					break;
			}
		}

		/// <summary>
		/// Refreshes server data before deciding, then checks group membership again. If a battle
		/// is active, the battle view opens only when the sector owner is the current user; anyone
		/// else gets a dialog. With no battle, the sector details page opens.
		/// </summary>
		private void ShowGroupWarSectorDetails(int sectorIndex)
		{
			// update data first, since the ongoing battle could've already changed
			new core.actions.Refresh().Run(success =>
			{
				if (!models.Models.user.hasGroup || models.Models.group.groupWar == null)
				{
					prefabs.Window.Show("groupWarRegistration");
					return;
				}

				var sector = models.Models.group.groupWar.sectors[sectorIndex];
				var ongoingBattle = sector.GetActiveBattle();

				if (ongoingBattle != null)
				{
					// The as-cast yields null for owners that are not a UserProfile, and those are
					// treated as someone else's.
					if (sector.owner as UserProfile != null && UserHelpers.IsMyUser(sector.owner as UserProfile))
					{
						GameController.instance.GetBattleController().ShowBattlePlay(ongoingBattle.battleID, battle.BattleReturnFlag.RETURN_TO_MAP);
					}
					else
					{
						Dialog.Show(models.Models.i18n.Get("groupWar.sectors.ongoingBattle.title"), models.Models.i18n.Get("groupWarSectorIsUnderAttack"));
					}
				}
				else
				{
					prefabs.Window.Show<prefabs.GroupWarSectorDetailsPage>("groupWarSectorDetails", page => page.SetData(sectorIndex));
				}
			});
		}

		/// <summary>
		/// Liberated sectors do nothing. An active battle opens its battle view, returning to the
		/// map afterwards; otherwise the details page opens for this sector index.
		/// </summary>
		private void ShowSectorDetails(int sectorID)
		{
			var sector = models.Models.map.sectors[sectorID];

			if (sector.IsLiberated())
			{
				return;
			}

			if (sector.IsBattleActive())
			{
				GameController.instance.GetBattleController().ShowBattlePlay(sector.GetActiveBattle().battleID, battle.BattleReturnFlag.RETURN_TO_MAP);
			}
			else
			{
				prefabs.Window.Show<prefabs.SectorDetailsPage>("sectorDetails", page => page.SetData(sectorID));
			}
		}

		private void HideGroupWarRegionDetails()
		{
			_groupWarRegion.HideSectors();
		}

		/// <summary>
		/// Returns the current region to overview: sectors hidden, marker shown, sector panel off.
		/// </summary>
		private void HideRegionDetails()
		{
			_iterationRegion.HideSectors();
			regionMarker.Show();
			sectorDetails.gameObject.SetActive(false);
		}

		public void ZoomToIterationRegion()
		{
			ZoomToRegion(_iterationRegion);
		}

		public void ZoomToGroupWarRegion()
		{
			ZoomToRegion(_groupWarRegion);
		}

		private void ZoomToRegion(IRegionController zoomRegion)
		{
			// Only these two implementations are read; the region object is taken through the
			// concrete type.
			var region = zoomRegion is RegionController ? (zoomRegion as RegionController).region : (zoomRegion as GroupWarRegionController).region;
			var regionRenderer = region.transform.GetComponent<Renderer>();
			camera.FocusPoint(new Vector3(regionRenderer.bounds.center.x, 10, regionRenderer.bounds.center.z), CameraController.MIN_FIELD_OF_VIEW);

			ShowRegionDetails(zoomRegion);
		}

		/// <summary>
		/// Group-war regions only show their sectors. Iteration regions also open the sector panel
		/// with their one-based name and the next liberation countdown, which hides itself when
		/// there is no time.
		/// </summary>
		private void ShowRegionDetails(IRegionController region)
		{
			region.ShowSectors();

			if (region is GroupWarRegionController)
			{
				return;
			}

			int regionSort = (region as RegionController).sort;
			sectorDetails.gameObject.SetActive(true);
			sectorDetails.SetRegion(models.Models.map.GetRegionName(regionSort + 1));
			sectorDetails.ShowCountdown(models.Models.map.GetNextDtLiberation());
		}

		private void ResetViewport()
		{
			camera.transform.position = transform.TransformPoint(new Vector3(0, 10, 0));
			if (_iterationRegion != null)
			{
				_iterationRegion.HideSectors();
			}
			if (_groupWarRegion != null)
			{
				_groupWarRegion.HideSectors();
			}
		}

		/// <summary>
		/// The window name is "outpost." plus the ware type, the same form
		/// RegionController.getOutpostTag builds.
		/// </summary>
		public void OpenOutpost(string wareType)
		{
			prefabs.Window.Show<prefabs.OutpostPage>("outpost." + wareType, page => page.SetInitialSection("transport"));
		}
	}
}
