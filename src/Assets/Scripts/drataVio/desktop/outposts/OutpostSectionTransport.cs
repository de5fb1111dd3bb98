/*
 * Shows and controls one outpost transport for the ware type _type. It covers the message, a
 * progress slider with countdown, the truck and ware graphics, and one button whose action depends
 * on the transport's state. Awake resolves the building keys for that type, and each map change
 * then runs Refresh, which reads Models.map.transports[_type] and redraws every part. While the
 * transport is moving, a timer updates the countdown, and its last remaining time prices the
 * instant finish on click.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using scene;
using scene.audio;
using drataVio;
using drataVio.core;
using drataVio.models;
using drataVio.core.actions;

namespace prefabs {

	public class OutpostSectionTransport : AOutpostSection {

		public OutpostPage parent;

		public Text transportMessage;
		public Image outpostState;
		public Image truck;
		public Transform waresContainer;
		public Slider progress;
		public Text progressText;
		public Button button;
		public Text buttonCaption;

		private Color _gold = new Color32 (222, 136, 0, 255);
		private Color _green = new Color32 (0, 170, 61, 255);

		private double _remaining = 0;
		private TimerController.Timer _timer;

		// Type
		private string _depot;
		private string _transport;
		private string _shop;

		public override String GetName() {
			return "transport";
		}

		void Awake() {
			// The three lookups key on the ware type, so the same component serves each ware; they
			// have to be done before any Refresh reads the keys.
			_depot = AOutpostSection.WARETYPE_TO_DEPOT [_type];
			_transport = AOutpostSection.WARETYPE_TO_TRANSPORT [_type];
			_shop = AOutpostSection.WARETYPE_TO_SHOP [_type];
		}

        void OnEnable()
        {
            ChangeEventSource<Map>.Changed += OnMapChanged;
        }

        void OnDisable()
        {
            ChangeEventSource<Map>.Changed -= OnMapChanged;
            if (_timer != null)
            {
                TimerController.DeregisterTimer(_timer);
                _timer = null;
            }
        }

        private void OnMapChanged(object sender, ChangedArgs<Map> args)
        {
            Refresh();
        }

        private void Refresh() {
			Map.Transport transport = Models.map.transports [_type];

			// The outpost picture is set in a callback once resources are available; the rest of
			// the redraw runs right away.
			ResourceHolder.LoadResourceEvent += delegate(ResourceHolder resources) {
				Sprite sprite;
				if (resources.mapImagesNamed.TryGetValue (transport.outpostID, out sprite)) {
					outpostState.sprite = sprite;
				}
			};

			SetMessageText (transport);
			SetProgress (transport);
			AdjustStatus (transport);
			AdjustButton (transport);
		}

		private void SetMessageText(Map.Transport transport) {
			Wares.BuildingWares wares;
			// A depot with no wares entry counts as 0. The amount shown is the smaller of the
			// depot stock and the transport building's primaryEffect, so 500 stored with a
			// capacity of 200 gives 200.
			int current = Models.wares.buildings.TryGetValue (_depot, out wares) ? wares.wares : 0;
			int maximum = Models.town.buildings [_transport].primaryEffect;

			int amount = Mathf.Min(current, maximum);
            string state = Models.con.outposts[transport.outpostID].name;

			// Once an end time exists the load is fixed, so the transport's own amount replaces
			// the depot estimate.
			if ( transport.dtEnd != null ) {
				amount = transport.amount;
			}

			transportMessage.text = Models.i18n.Get("outpost.transport.message." + transport.status, new object[] {
				"tradeWare", Models.i18n.Get("outpost.tradeWare." + _type, new object[] { 
					"num", amount.ToString("N0").Color("#01ADEF")
				}),
				"targetBuilding", Models.i18n.Get("outpost.targetBuilding." + _type, new object[] { 
					"building", Models.town.buildings[_shop].GetName().Color("#00AA3D")
				}),
				"state", state.Color("#01ADEF")
			});
		}

		private void SetProgress(Map.Transport transport) {
			int duration = Models.con.outposts [transport.outpostID].duration;

			progress.maxValue = duration;
			progress.direction = Slider.Direction.LeftToRight;

			if ( transport.IsActive() ) {
				progress.direction = Slider.Direction.RightToLeft;
			}

			// The slider starts full and loses the seconds still to go: a 3600-second duration
			// ending in 600 seconds shows 3000.
			progress.value = progress.maxValue;

			if ( transport.dtEnd != null ) {
				progress.value -= (int)(transport.dtEnd.Value - App.ServerNow).TotalSeconds;
			}

			SetProgressText (transport);
		}

		private void SetProgressText(Map.Transport transport) {
			// Dropping the old timer first keeps at most one countdown per section across
			// refreshes.
			if (_timer != null) {
				TimerController.DeregisterTimer (_timer);
				_timer = null;
			}

			if ( transport.IsLoading() ) {
				progressText.text = Models.i18n.Get( "outpost.transport.progress.maxDuration", new object[] { 
					"duration", Utilities.FormatTime( Models.con.outposts [transport.outpostID].duration )
				});
			} else if ( transport.IsUnloading() ) {
				progressText.text = Models.i18n.Get( "outpost.tradeWare." + _type, new object[] { 
					"num", transport.amount.ToString("N0")
				});
			} else {
				// States other than loading and unloading are expected to carry an end time, which
				// this branch reads directly.
				double remaining = (transport.dtEnd.Value - App.ServerNow).TotalSeconds;
				ProgressTick (remaining);
				_timer = TimerController.RegisterTimer (transport.dtEnd.Value, ProgressTick, 1);
			}
		}

		private void ProgressTick(double remaining) {
			// Kept for OnButtonClick, which prices the instant finish from the last tick.
			_remaining = remaining;

			string text = Models.i18n.Get( "outpost.transport.progress.duration", new object[] { 
				"duration", Utilities.FormatTime( _remaining )
			});
			if (text != progressText.text) {
				progressText.text = text;
			}

			progress.value = progress.maxValue - (int)_remaining;

			string caption = Models.i18n.Get ("outpost.transport.complete", new object[] {
				"coins", BuyAndStart.GetCoinsForTime(_remaining)
			});
			if (caption != buttonCaption.text) {
				buttonCaption.text = caption;
			}
		}

		private void AdjustStatus(Map.Transport transport) {
			// The truck is reset to its default facing on each redraw and turned only for the
			// return trip.
			truck.transform.rotation = Quaternion.identity;

			if ( transport.IsLoading() ) {
				SetActiveWare (_type);
			} else if (transport.IsActive()) {
				SetActiveWare (_type);
			} else if (transport.IsUnloading()) {
				SetActiveWare (_type);
			} else if (transport.IsReturn()) {
				truck.transform.rotation = new Quaternion (0, 180, 0, 0);
				SetActiveWare ("none");
			}
		}

		private void SetActiveWare(string ware) {
			foreach (Transform wareObject in waresContainer) {
				// Children are matched by GameObject name, so ware graphics must be named after
				// the ware types; "none" shows only a child of that name, or hides them all.
				wareObject.gameObject.SetActive ( wareObject.name == ware );
			}
		}

		private void AdjustButton(Map.Transport transport) {
			if (transport.IsLoading ()) {
				button.GetComponent<Image> ().color = _green;
				buttonCaption.text = Models.i18n.Get ("outpost.transport.start");

				Wares.BuildingWares wares;
				// Starting needs a built transport building (level above 0) and at least one ware
				// in the depot.
				button.interactable = Models.town.buildings [_transport].level > 0 && Models.wares.buildings.TryGetValue (_depot, out wares) && wares.wares > 0;
			} else if (transport.IsUnloading ()) {
				button.GetComponent<Image> ().color = _green;
				buttonCaption.text = Models.i18n.Get ("outpost.transport.unload");

				button.interactable = (transport.amount > 0);
			} else if ( transport.IsMoving() ) {
				button.GetComponent<Image> ().color = _gold;
				double remaining = (transport.dtEnd.Value - App.ServerNow).TotalSeconds;
				buttonCaption.text = Models.i18n.Get ("outpost.transport.complete", new object[] {
					"coins", BuyAndStart.GetCoinsForTime( remaining )
				});
				// The instant-finish button turns off once the end time has passed.
				button.interactable = remaining > 0;
			}
		}

		public void OnButtonClick() {
			Map.Transport transport = Models.map.transports [_type];

			if (transport.IsLoading ()) {
				Sound.BUTTON.Play();
				(new StartTransport (_type))
					.SetButton (button)
					.Run ();
			} else if (transport.IsUnloading ()) {
				// Unloading is refused up front when the town store is already at or above its
				// maximum.
				if (Models.town.wares [_type] >= Models.town.maxWares [_type]) {
					Dialog.Show (Models.i18n.Get ("town.storage.full.title"), Models.i18n.Get ("town.storage.full.text", new object[] {
						"resourcename", Models.i18n.Get (_type)
					}));

					return;
				}

				// Stock and load are saved before the request so the callback can report how much
				// actually arrived.
				int old = Models.town.wares [_type];
				int load = Models.map.transports [_type].amount;

				(new UnloadTransport (_type))
					.SetButton (button)
					.Run (delegate(DefaultResult result) {
						Sound.TRANSFER_WARES.Play();

						parent.Refresh("sell");

						// Cargo left on the transport means storage filled up partway: with 900
						// stored, a load of 300 and 1000 stored afterwards, the message reports
						// 100 of 300.
						if (Models.map.transports [_type].amount > 0) {
							ShowStorageFullMessage (Models.town.wares [_type] - old, load, _type);
						}
				});
			} else if (transport.IsMoving ()) {
				Dialog.ConfirmBuy<DefaultResult> (
					BuyAndStart.GetCoinsForTime (_remaining),
					new FinishTransport (_type).SetButton (button)
				);
			}
		}

		public static void ShowStorageFullMessage(int wares, int maxWares, string wareType) {
			// The depot name comes from the shop mapping, read with the key
			// "building.<shop>.name".
			Dialog.Show (Models.i18n.Get("town.storage.full.title"), Models.i18n.Get("outpost.unload.partial", new object[] {
				"wares", wares,
				"maxWares", maxWares,
				"wareType", Models.i18n.Get(wareType),
				"depotType", Models.i18n.Get("building." + AOutpostSection.WARETYPE_TO_SHOP[wareType] + ".name")
			}));
		}
	}

}
