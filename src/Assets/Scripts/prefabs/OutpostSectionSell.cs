/*
 * Sell section of an outpost page. It shows the stored amount of the ware type, its current price
 * against the configured average, and the total value, and sells the stock on click. The first
 * town change after enabling refreshes it with the new amount and sets _init; until then, each
 * change of All refreshes it from the current town. After a sale, the page moves to transport,
 * shows a partial-unload message, or returns to buildings.
 */
using scene;
using scene.audio;
using System;
using System.Collections.Generic;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs {
	public class OutpostSectionSell : AOutpostSection {

		#region UI members

		public OutpostPage parent;
		public Text sellMessage;
		public Text stored;
		public Image resourceIcon;
		public Text price;
		public Text ratio;
		public Text total;
		public Image tendency;
		public Sprite tendencyUp;
		public Sprite tendencyDown;
		public Button btnSell;
		
		public Sprite[] resources;
		
		#endregion UI members
		
		#region Members

		private string _depot;
		private bool _init;
		/// <summary>
		/// Holds the sprites from resources keyed by sprite name, filled once on first activation.
		/// </summary>
		private Dictionary<string, Sprite> _resources = new Dictionary<string, Sprite>();
		private double _avg = 2;
		private double _ratio = 1.05;
		
		#endregion Members

		private static readonly Color _positive = new Color32(0x00, 0xAA, 0x3D, 0xFF);
		private static readonly Color _negative = new Color32(0xC3, 0x5F, 0x5F, 0xFF);
		
		public override string GetName() {
			return "sell";
		}

		private void Awake() {
			_depot = WARETYPE_TO_DEPOT[_type];
		}

		private void OnEnable () {
			_init = false;
			ChangeEventSource<Town>.Changed += OnTownChanged;
			ChangeEventSource<All>.Changed += OnAllChanged;
		}

		private void OnDisable() {
			ChangeEventSource<Town>.Changed -= OnTownChanged;
			ChangeEventSource<All>.Changed -= OnAllChanged;
		}

		private void OnTownChanged(object sender, ChangedArgs<Town> args) {
			Refresh(args.Now.wares[_type]);
			_init = true;
		}

		private void OnAllChanged(object sender, ChangedArgs<All> args) {
			if (!_init) Refresh(Models.town.wares[_type]);
		}
		
		/// <summary>
		/// Expects a sprite named exactly like the type; a missing name makes the dictionary lookup
		/// throw KeyNotFoundException.
		/// </summary>
		public override void OnActivate() {
			if (_resources.Count == 0) {
				foreach(Sprite r in resources) {
					_resources[r.name] = r;
				}		
			}

			resourceIcon.sprite = _resources[_type];
		}

		/// <summary>
		/// The ratio is the current price over the average. A price of 2.2 against an average of 2
		/// gives 1.1, shown as +10.00 % in green with the up arrow. A ratio of exactly 1 hides both
		/// the ratio and the arrow. The total is amount times price, rounded, e.g. 50 × 2.2 = 110.
		/// </summary>
		private void Refresh(int newAmount) {
			_avg = Models.con.tradeWares[_type].average;
			_ratio = Models.all.tradePrices[_type] / _avg;
			sellMessage.text = Models.i18n.Get("outpost.sell.message", "tradeWare",
				Models.i18n.Get("outpost.tradeWare." + _type, "num", Models.town.wares[_type].ToString().Color("#01ADEF")));
			ratio.gameObject.SetActive(_ratio != 1d);
			ratio.text = (_ratio >= 1d ? "+" : string.Empty) + (_ratio - 1d).ToString("P2");
			ratio.color = _ratio >= 1d ? _positive : _negative;
			stored.text = newAmount.ToString("N0");
			price.text = (_avg * _ratio).ToString("N2");
			total.text = Math.Round(newAmount * (_avg * _ratio)).ToString("N0");
			tendency.gameObject.SetActive(_ratio != 1d);
			if (_ratio > 1d) {
				tendency.sprite = tendencyUp;
			}
			else if (_ratio < 1d) {
				tendency.sprite = tendencyDown;
			}
			btnSell.interactable = newAmount > 0;
		}

		public void OnSellButtonClick() {
			// The sale is refused when money is within one current price of the money cap; a
			// storage-full dialog shows instead.
			if (Models.town.wares.money >= Models.town.maxWares.money - Models.all.tradePrices[_type]) {
				Dialog.Show(Models.i18n.Get("town.storage.full.title"),
					Models.i18n.Get("town.storage.full.text", "resourcename", Models.i18n.Get("money")));
			}
			else {
				var old = Models.town.wares[_type];
				// The amount from before the sale is kept in old so the callback can work out how
				// much was sold: with 100 before and 40 left, the message gets 60 and 100.
				new SellTradeWare(_type).SetButton(btnSell).Run(delegate(DefaultResult a) {
					Sound.TRANSFER_WARES.Play();
					Wares.BuildingWares warehouse;
					// After the sale, a non-empty depot leads to the transport section. Wares
					// still left in town lead to the partial-unload message. Otherwise the page
					// returns to buildings.
					if (Models.wares.buildings.TryGetValue(_depot, out warehouse) && warehouse.wares > 0) {
						parent.Refresh("transport");
					}
					else if (Models.town.wares[_type] > 0) {
						ShowStorageFullMessage(old - Models.town.wares[_type], old);
					}
					else {
						parent.Refresh("buildings");
					}
				});
			}
		}

		private void ShowStorageFullMessage(int wares, int maxWares) {
			Dialog.Show(
				Models.i18n.Get("town.storage.full.title"), 
				Models.i18n.Get("outpost.unload.partial", 
					"wares", wares, 
					"maxWares", maxWares, 
					"wareType", Models.i18n.Get(_type), 
					"depotType", Models.i18n.Get("building." + WARETYPE_TO_SHOP[_type] + ".name")
				)
			);
		}
	}
}
