/*
 * Shows the details of an NPC-held map sector. SetData only records the sector ID; drawing happens
 * in OnMapChanged, which runs on Map.Changed while the page is enabled. That handler closes the
 * page when the sector is liberated, and opens the active battle when there is one. Otherwise it
 * shows the unit total, the unit types, whether the opponent may be switched, and the loot. Awake
 * builds one UnitImage per defence unit type.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using drataVio.models;
using Map = drataVio.models.Map;
using drataVio.core.actions;
using static drataVio.models.Constants;
using drataVio.models.types;
using drataVio.models.profiles;
using drataVio.core;
using scene.ui;
using battle;

namespace prefabs {
	public class SectorDetailsPage : Page {
		public ResourceEntity money;
		public ResourceEntity arms;
		public ResourceEntity car;
		public ResourceEntity cig;
		public ResourceEntity tech;
		public Button _btnStartBattle;
		public Button _btnChangeOpponent;
		public GameObject _btnChangeOpponentDisabled;
		public Text _txtUnitNum;
		public GameObject _unitContainer;
		public GameObject _unitPrefab;
		public BattleController battleController;
		private Dictionary<string, UnitImage> _units = new Dictionary<string, UnitImage>();
		private int _sectorID;
		private drataVio.models.Map.Sector _sector;

		void Awake() {
			_btnStartBattle.onClick.AddListener(OnStartBattle);
			_btnChangeOpponent.onClick.AddListener(OnChangeOpponent);

			foreach(Unit unit in Models.con.defenseUnits) {
				UnitImage unitImage = _unitContainer.AddInstance<UnitImage>(_unitPrefab);
				unitImage.sprite = unit.typeIcon;
				_units.Add(unit.type, unitImage);
			}
		}

		public void SetData(int sectorID) {
			_sectorID = sectorID;
		}

		void OnEnable() {
			Map.Changed += OnMapChanged;
		}

		void OnDisable() {
			Map.Changed -= OnMapChanged;
		}

		public void OnMapChanged(object sender, ChangedArgs<Map> args) {
			// The sector is read again on each change, so the buttons below use the latest state.
			_sector = Models.map.sectors[_sectorID];

			// close the page when the sector has already been liberated
			if(_sector.IsLiberated()) {
				Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("townMap.alreadyLiberated"));
				Close();
				return;
			}

			// battle needs to start new view
			if(_sector.IsBattleActive()) {
				scene.GameController.instance.GetBattleController().ShowBattlePlay(_sector.GetActiveBattle().battleID, BattleReturnFlag.RETURN_TO_MAP);
				Close();
				return;
			}

			int sumUnits = _sector.units.Sum(u => u.Value);
			// "N0" gives grouped thousands with no decimals; for example, 12345 becomes "12,345"
			// under an English culture.
			_txtUnitNum.text = sumUnits.ToString("N0");

			// The disabled overlay is shown exactly when the button is not interactable.
			bool mayChange = _sector.MaySwitchOpponent();
			_btnChangeOpponent.interactable = mayChange;
			_btnChangeOpponentDisabled.SetActive(!mayChange);

			foreach (Unit unit in Models.con.defenseUnits) {
				// Dims a unit type unless the sector lists it with a count above 0.
				_units[unit.type].SetAvailability((_sector.units.ContainsKey(unit.type) && _sector.units[unit.type] > 0) ? true : false);
			}

			Ware loot = Models.map.GetSectorLoot(_sectorID);

			money.SetValue(loot.money);
			arms.SetValue(loot.arms);
			car.SetValue(loot.car);
			cig.SetValue(loot.cig);
			tech.SetValue(loot.tech);
		}

		public void OnStartBattle() {
			// Sector battles use a blank NpcProfile and the "default" skin, and always return to
			// the map.
			battleController.ShowBattleStart(new BattleTargetModel(
				_sector.sectorID,
				new NpcProfile(),
				_sector.units,
				_sector.positions,
				"default"
			), BattleReturnFlag.RETURN_TO_MAP);
			Close();
		}

		public void OnChangeOpponent() {
			// The same cost feeds both the purchase and the confirmation text.
			Dialog.ConfirmBuy(
				Models.con.game.sectorChangeCoins, 
				new ChangeOpponent(_sectorID),
				Models.i18n.Get("map.change.title"), 
				Models.i18n.Get("map.change.text", "coins", Models.con.game.sectorChangeCoins.ToString("N0"))
			);
		}

		override public string GetTitle() {
			return Models.i18n.Get("liberateSectorTitle");
		}
	}
}
