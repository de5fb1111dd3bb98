/*
 * Buildings section of an outpost page. It binds four building cards to the production, depot,
 * transport and shop buildings of the section's ware type. On every town change while enabled, it
 * re-initialises all four cards from the new town.
 */
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using UnityEngine;

namespace prefabs {
	public class OutpostSectionBuildings : AOutpostSection {

		#region UI members

		public OutpostBuilding production;
		public OutpostBuilding storage;
		public OutpostBuilding transport;
		public OutpostBuilding shop;

		#endregion UI members
		
		#region Members

		private string _production;
		private string _depot;
		private string _transport;
		private string _shop;
		
		#endregion Members

		/// <summary>
		/// Resolves the four building keys from the type, e.g. "arms" gives armsProduction,
		/// armsDepot, armsTransport and arms.
		/// </summary>
		private void Awake() {
			_production = WARETYPE_TO_PRODUCTION[_type];
			_depot = WARETYPE_TO_DEPOT[_type];
			_transport = WARETYPE_TO_TRANSPORT[_type];
			_shop = WARETYPE_TO_SHOP[_type];
		}
		
		private void OnEnable() {
			ChangeEventSource<Town>.Changed += OnTownChange;
		}
		
		private void OnDisable() {
			ChangeEventSource<Town>.Changed -= OnTownChange;
		}
		
		public override string GetName() {
			return "buildings";
		}

		public void SetType(string type) {
			_type = type;
		}

		private void OnTownChange(object sender, ChangedArgs<Town> args) {
			production.Init(args.Now.buildings[_production]);
			storage.Init(args.Now.buildings[_depot]);
			transport.Init(args.Now.buildings[_transport]);
			shop.Init(args.Now.buildings[_shop]);
		}
	}
}
