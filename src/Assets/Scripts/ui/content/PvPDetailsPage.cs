/*
 * Shows a PvP duel: the opponent's name, group and logo, the total number of defence units, which
 * unit types they field, and the loot. UpdateData stores a Duel, builds the unit icons on its
 * first call, then renders through UpdateView. UpdateView also runs again on each User change
 * while the page is enabled. Start battle hands a BattleTargetModel to battleController and closes
 * the page. Change opponent asks for confirmation, spends a free token if one exists or coins
 * otherwise, and renders the duel that comes back.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using drataVio.models;
using Map = drataVio.models.Map;
using drataVio.core.actions;
using static drataVio.models.Constants;
using drataVio.core;
using scene.ui;
using Assets.scripts.models;
using drataVio.models.types;
using drataVio.models.profiles;
using drataVio.tutorial;
using battle;

namespace prefabs {
	public class PvPDetailsPage : Page {
		public ResourceEntity money;
		public ResourceEntity arms;
		public ResourceEntity car;
		public ResourceEntity cig;
		public ResourceEntity tech;

		public Button _btnStartBattle;
		public Button _btnChangeOpponent;
		public Image imageChangeOpponent;

		public Logo _opponentLogo;
		public Text _txtOpponentName;
		public Text _txtOpponentGroupName;
		public Text	PvPProtectionHint;

		public Text _txtUnitNum;
		public GameObject _unitContainer;
		public GameObject _unitPrefab;

		public BattleController battleController;

		private IUserProfileable _opponent;
		/// <summary>
		/// One icon per defence unit type, keyed by type and filled once by Init.
		/// </summary>
		private Dictionary<string, UnitImage> _units = new Dictionary<string, UnitImage>();
		private Dictionary<string, int> _opponentUnits;
		private Dictionary<string, int> _opponentPositions;
		private Ware _loot;
		private string _skin;

		/// <summary>
		/// Tint for the change-opponent image; the coin colour applies when no free token remains,
		/// the blue one when at least one does.
		/// </summary>
		private readonly Color32 BTN_COIN_COLOR = new Color32(222, 136, 0, 255);
		private readonly Color32 BTN_FREE_COLOR = new Color32(1, 174, 223, 255);

		void OnEnable() {
			UiController.overlay.feedback.AddTutorialStep(Tutorial.PVPStep()).Show();
			User.Changed += OnUserChanged;
		}

		void OnDisable() {
			User.Changed -= OnUserChanged;
		}

		void OnUserChanged(object sender, ChangedArgs<User> e) {
			UpdateView();
		}

		/// <summary>
		/// Adds the button listeners and unit icons, so it must run only once; UpdateData guards it
		/// with the empty-dictionary check.
		/// </summary>
		private void Init() {
			PvPProtectionHint.text = Models.i18n.Get("pvpProtectionHintPre").Bold().Color("#C35F5F") + " " + Models.i18n.Get("pvpProtectionHint");
			_btnStartBattle.onClick.AddListener(OnStartBattle);
			_btnChangeOpponent.onClick.AddListener(OnChangeOpponent);

			foreach(Unit unit in Models.con.defenseUnits) {
				UnitImage unitImage = _unitContainer.AddInstance<UnitImage>(_unitPrefab);
				unitImage.sprite = unit.typeIcon;
				_units.Add(unit.type, unitImage);
			}
		}

		public void UpdateData(Duel data) {
			if(_units.Count == 0) {
				Init();
			}

			_opponent = data.opponent;
			_opponentUnits = data.units;
			_opponentPositions = data.positions;
			_loot = data.wares;
			_skin = data.skin;
			UpdateView();
		}

		private void UpdateView() {
			// The protection hint is shown only while the user holds a "pvpProtection" duration
			// item.
			PvPProtectionHint.SetActive(Models.user.durationItems.ContainsKey("pvpProtection"));

			// Totals all unit counts; for example, {a: 3, b: 5} shows "8".
			int sumUnits = _opponentUnits.Sum(u => u.Value);
			_txtUnitNum.text = sumUnits.ToString();

			_txtOpponentName.text = _opponent.name;
			// Without a group the old group text stays, but its object is hidden on the next line.
			if (_opponent.group != null) {
				_txtOpponentGroupName.text = _opponent.group.name;
			}
			_txtOpponentGroupName.gameObject.SetActive(_opponent.group != null);

			foreach (Unit unit in Models.con.defenseUnits) {
				// A type counts as available only when it is present with a count above 0; a type
				// listed with 0 is dimmed.
				if (_opponentUnits.ContainsKey(unit.type) && _opponentUnits[unit.type] > 0) {
					_units[unit.type].SetAvailability(true);
				} else {
					_units[unit.type].SetAvailability(false);
				}
			}

			// With no loot the resource fields keep their previous values.
			if(_loot != null) {
				money.SetValue(_loot.money);
				arms.SetValue(_loot.arms);
				car.SetValue(_loot.car);
				cig.SetValue(_loot.cig);
				tech.SetValue(_loot.tech);
			}

			_opponentLogo.SetData(_opponent);
			imageChangeOpponent.color = Models.user.changeOpponentToken > 0 ? BTN_FREE_COLOR : BTN_COIN_COLOR;
		}

		public void OnStartBattle() {
			// After the battle the player returns to the map if it was visible when the battle
			// began, and to the overlay otherwise.
			var flag = scene.GameController.instance.map.gameObject.activeSelf ? BattleReturnFlag.RETURN_TO_MAP : BattleReturnFlag.RETURN_TO_OVERLAY;
			battleController.ShowBattleStart(new BattleTargetModel(
				Duel.SECTOR_ID,
				_opponent,
				_opponentUnits,
				_opponentPositions,
				_skin
			), flag);
			Close();
		}

		public void OnChangeOpponent() {
			// A free token takes priority, and the confirmation text shows how many remain.
			if (Models.user.changeOpponentToken > 0) {
				Dialog.Show (
					Models.i18n.Get("map.change.title"), 
					Models.i18n.Get("map.changeFree.text", "tokens", Models.user.changeOpponentToken), 
					Models.i18n.Get ("yes"), 
					(dialog) => {
						dialog.SlideOut();
						new ChangeDuelOpponentWithToken()
						.SetButton(_btnChangeOpponent)
						.Run((GetDuelOpponent.Result result) => {
							UpdateData(result.duel);
						});
					}, 
					Models.i18n.Get ("no")
				);
			} else {
				Dialog.Show (
					Models.i18n.Get("map.change.title"), 
					Models.i18n.Get("map.change.text", "coins", Models.con.game.duelChangeCoins), 
					Models.i18n.Get ("yes"), 
					(dialog) => {
						dialog.SlideOut();
						// The coin balance is checked only after the user confirms; too few coins
						// opens the coin shop and no action is sent.
						if(Models.user.coin < Models.con.game.duelChangeCoins) {
							UiController.overlay.ShowCoinShop();
							return;
						}
						new ChangeDuelOpponent()
						.SetButton(_btnChangeOpponent)
						.Run((GetDuelOpponent.Result result) => {
							UpdateData(result.duel);
						});
					}, 
					Models.i18n.Get ("no")
				);
			}
		}

		override public string GetTitle() {
			return Models.i18n.Get("duelTitle");
		}
	}
}
