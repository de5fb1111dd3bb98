/*
 * Detail page for a revenge battle. It shows the opponent's name, group and logo, the total and
 * kinds of defending units, the wares, and a button that opens the battle start screen. Unit icons
 * are built on the first UpdateData call, and each User change event redraws the view from the
 * stored revenge. Enabling the page also adds and shows the PVP tutorial step.
 */
using System.Linq;
using Assets.scripts.models;
using battle;
using drataVio.core;
using drataVio.models;
using drataVio.models.profiles;
using drataVio.tutorial;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;
using Constants = drataVio.models.Constants;

namespace prefabs
{
	public class RevengeDetailsPage : Page
	{
		public ResourceEntity money;
		public ResourceEntity arms;
		public ResourceEntity car;
		public ResourceEntity cig;
		public ResourceEntity tech;
		public Button btnStartBattle;
		public Logo opponentLogo;
		public Text txtOpponentName;
		public Text txtOpponentGroupName;
		public Text txtUnitNum;
		public GameObject unitContainer;
		public GameObject unitPrefab;

		public BattleController battleController;

		private Revenge _revenge;
		/// <summary>
		/// One icon per defense unit type, keyed by type. A repeated type would make Dictionary.Add
		/// throw.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<string, UnitImage> _units = new System.Collections.Generic.Dictionary<string, UnitImage>();

		private void OnEnable()
		{
			UiController.overlay.feedback.AddTutorialStep(Tutorial.PVPStep()).Show();
			ChangeEventSource<User>.Changed += OnUserChanged;
		}

		private void OnDisable()
		{
			ChangeEventSource<User>.Changed -= OnUserChanged;
		}

		void OnUserChanged(object sender, ChangedArgs<User> e)
		{
			// UpdateView reads _revenge, so UpdateData has to run before a User change arrives.
			UpdateView();
		}

		private void Init()
		{
			btnStartBattle.onClick.AddListener(OnStartBattle);
			foreach (Constants.Unit unit in Models.con.defenseUnits)
			{
				UnitImage img = unitContainer.AddInstance<UnitImage>(unitPrefab);
				img.sprite = Models.con.GetUnitIconSprite(unit.type);
				_units.Add(unit.type, img);
			}
		}

		public void UpdateData(Revenge data)
		{
			// Init runs while no unit icons exist. It wires the battle button and builds the
			// icons.
			if (_units.Count == 0)
			{
				Init();
			}

			_revenge = data;
			UpdateView();
		}

		private void UpdateView()
		{
			// Total of all unit counts, e.g. 3 + 0 + 5 gives 8.
			int totalUnitNum = _revenge.units.Sum(u => u.Value);

			txtUnitNum.text = (totalUnitNum).ToString();
		    txtOpponentName.text = _revenge.opponent.name;

		    if (_revenge.opponent.group != null)
		    {
		        txtOpponentGroupName.text = _revenge.opponent.group.name;   
		    }
            txtOpponentGroupName.gameObject.SetActive(_revenge.opponent.group != null);

            foreach (Constants.Unit unit in Models.con.defenseUnits)
			{
				// A type is available only with a positive count, and types missing from the map
				// count as unavailable.
				if (_revenge.units.ContainsKey(unit.type) &&_revenge.units[unit.type] > 0)
				{
					_units[unit.type].SetAvailability(true);
				}
				else
				{
					_units[unit.type].SetAvailability(false);
				}
			}

			// Without wares, the resource displays keep their previous values.
			if (_revenge.wares != null) {
				money.SetValue(_revenge.wares.money);
				arms.SetValue(_revenge.wares.arms);
				car.SetValue(_revenge.wares.car);
				cig.SetValue(_revenge.wares.cig);
				tech.SetValue(_revenge.wares.tech);
			}

			opponentLogo.SetData(_revenge.opponent);
		}

		public void OnStartBattle()
		{
			// A battle started while the map is active returns to the map, otherwise it opens the
			// reports.
			BattleReturnFlag returnFlag = scene.GameController.instance.map.gameObject.activeSelf ? BattleReturnFlag.RETURN_TO_MAP : BattleReturnFlag.OPEN_REPORTS;
			battleController.ShowBattleStart(new BattleTargetModel(_revenge), returnFlag);
			Close();
		}

		public override string GetTitle()
		{
			// Battle IDs divisible by 1988, such as 3976, get a separate title key.
			if (_revenge.battleID % 1988 == 0) {
				return Models.i18n.Get("revengeTitleEasteregg");
			}

			return Models.i18n.Get("revengeTitle");
		}

		public void ReturnToList()
		{
			Window.Show("battleReports.revenges");
		}
	}
}
