/*
 * Lets the player spread training points over three skills of one selected unit, editing a local
 * copy of the town's training before saving it. The copy is cloned on the first town change and
 * holds unsaved edits. _freePoints is the server's free points minus the points added locally, and
 * each town change recomputes it. A click validates, moves one point, and refreshes labels, unit
 * displays and buttons. Revert discards local edits, reset calls the server (with coins when money
 * is short) and re-syncs, and save sends the copy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using drataVio.models;
using static drataVio.models.Town;
using drataVio.core;
using drataVio.core.actions;
using scene.audio;

namespace prefabs
{
	public class SkillManager : MonoBehaviour
	{
		enum Direction { UP, DOWN }

		public GameObject disabler;
		public UnitDisplay unitDisplay;
		public Text freePoints;

		public CanvasGroup skills;
		public Button powerUp;
		public Text powerDisplay;
		public Button powerDown;

		public Button healthUp;
		public Text healthDisplay;
		public Button healthDown;

		public Button medEvacUp;
		public Text medEvacDisplay;
		public Button medEvacDown;

		public Button saveButton;

		public UpgradeResource resetUnitCosts;
		public UpgradeButton2 resetUnitButton;

		public UpgradeResource resetAllCosts;
		public UpgradeButton2 resetAllButton;

		public Text pointsHintCaption;

		private TrainingUnit _navigationItem;
		private string _currentUnitType;
		private int _freePoints;
		/// <summary>
		/// Unsaved working copy of Models.town.training, keyed by unit type. It is null until the
		/// first town change, and every saved key is expected to exist in it.
		/// </summary>
		private Dictionary<string, UnitTraining> _training;
		private int _resetUnitCoins;
		private int _resetAllCoins;

		/// <summary>
		/// Per-skill caps keyed by the skill enum name, filled in Start from game constants and
		/// read by CheckButtonAction.
		/// </summary>
		private static Dictionary<string, int> maxSkills;

		private void Start()
		{
			maxSkills = new Dictionary<string, int>
			{
				{ TrainingSkill.POWER.ToString(), Models.con.game.maxSkillPower },
				{ TrainingSkill.HEALTH.ToString(), Models.con.game.maxSkillHealth },
				{ TrainingSkill.MEDEVAC.ToString(), Models.con.game.maxSkillMedEvac }
			};

			pointsHintCaption.text = Models.i18n.Get(
				"training.points.hint",
				"building", Models.i18n.Get("building.gym.name").Color("#01ADEF")
			);
		}

		private void OnEnable()
		{
			Town.Changed += OnTownChange;
		}

		private void OnDisable()
		{
			Town.Changed -= OnTownChange;
		}

		private void OnTownChange(object sender, ChangedArgs<Town> args)
		{
			// Example: the server reports 5 free, and a unit has 7 points locally but 4 saved, so
			// 5 - (7 - 4) = 2 remain to spend.
			_freePoints = args.Now.trainingPointsFree;

			// The copy is taken only once; later town changes keep local edits and only recompute
			// free points.
			if (_training == null)
			{
				PrepareTempTraining();
			}

			foreach (KeyValuePair<string, UnitTraining> kvp in args.Now.training)
			{
				_freePoints -= _training[kvp.Key].total - kvp.Value.total;
			}

			RefreshFreePoints();
			RefreshResetTexts();
			RefreshDirtyDependentButtons();
		}

		private void RefreshResetTexts()
		{
			// Reset prices are hours of income: at 250.7 per hour the unit reset costs
			// floor(1002.8) = 1002 and the full reset costs floor(2507) = 2507.
			double min = BuyAndStart.GetMoneyPerHour();
			int costs = (int)System.Math.Floor(min * 4); // 4 hours of income

			resetUnitCosts.SetValues(costs, Models.town.wares.money);

			// When money does not cover the price, the coin equivalent is stored and shown, and
			// OnClickResetUnit then goes through a coin purchase instead of a plain reset.
			if (Models.town.wares.money < costs)
			{
				_resetUnitCoins = BuyAndStart.GetCoinsForMoney(costs);
				resetUnitButton.SetLabel(Models.i18n.Get("resetTraining.unit") + ": " + _resetUnitCoins);
				resetUnitButton.SetStyle(UpgradeButton2.Style.COINS);
			}
			else
			{
				_resetUnitCoins = 0;
				resetUnitButton.SetLabel(Models.i18n.Get("resetTraining.unit"));
				resetUnitButton.SetStyle(UpgradeButton2.Style.DEFAULT);
			}

			costs = (int)System.Math.Floor(min * 10); // 10 hours of income

			resetAllCosts.SetValues(costs, Models.town.wares.money);

			if (Models.town.wares.money < costs)
			{
				_resetAllCoins = BuyAndStart.GetCoinsForMoney(costs);
				resetAllButton.SetLabel(Models.i18n.Get("resetTraining.all") + ": " + _resetAllCoins);
				resetAllButton.SetStyle(UpgradeButton2.Style.COINS);
			}
			else
			{
				_resetAllCoins = 0;
				resetAllButton.SetLabel(Models.i18n.Get("resetTraining.all"));
				resetAllButton.SetStyle(UpgradeButton2.Style.DEFAULT);
			}
		}

		private void PrepareTempTraining()
		{
			_training = new Dictionary<string, UnitTraining>();

			foreach (KeyValuePair<string, UnitTraining> kvp in Models.town.training)
			{
				_training[kvp.Key] = kvp.Value.Clone();
			}
		}

		public void Init(TrainingUnit navItem)
		{
			// Selects a unit; _training must already be prepared, because Enable indexes it by
			// this type.
			_navigationItem = navItem;
			_currentUnitType = navItem.type;

			Enable();
			RefreshDisplay();
		}

		public void Enable()
		{
			disabler.SetActive(false);
			// The display gets both the saved and the local training so it can mark the values
			// that changed.
			unitDisplay.Enable(_currentUnitType, Models.town.training[_currentUnitType], _training[_currentUnitType]);
			skills.alpha = 1f;

			MakeButtonsInteractable(true);
			RefreshDirtyDependentButtons();
		}

		public void Disable()
		{
			disabler.SetActive(true);
			skills.alpha = 0.4f;
			unitDisplay.Disable();
			powerDisplay.text = "--";
			healthDisplay.text = "--";
			medEvacDisplay.text = "--";

			MakeButtonsInteractable(false);
			RefreshDirtyDependentButtons();
		}

		private void MakeButtonsInteractable(bool interactable)
		{
			powerUp.interactable = interactable;
			powerDown.interactable = interactable;

			healthUp.interactable = interactable;
			healthDown.interactable = interactable;

			medEvacUp.interactable = interactable;
			medEvacDown.interactable = interactable;
		}

		private void RefreshFreePoints()
		{
			freePoints.text = Models.i18n.Get(
				"training.points.free",
				"points", _freePoints.ToString().Color("#00AA3D")
			);
		}

		private void RefreshDisplay()
		{
			// Nothing is shown until a unit has been selected through Init.
			if (string.IsNullOrEmpty(_currentUnitType))
				return;

			RefreshDisplay(TrainingSkill.POWER);
			RefreshDisplay(TrainingSkill.HEALTH);
			RefreshDisplay(TrainingSkill.MEDEVAC);
			RefreshUnitDisplays();
			RefreshFreePoints();
			RefreshDirtyDependentButtons();
		}

		private void RefreshDisplay(TrainingSkill skill)
		{
			if (string.IsNullOrEmpty(_currentUnitType))
				return;

			UnitTraining temp = _training[_currentUnitType];

			switch (skill)
			{
				case TrainingSkill.POWER:
					// Zero shows "--"; any positive value shows as, for example, "+3%".
					powerDisplay.text = temp.power > 0
						? "+" + temp.power + "%"
						: "--";
					break;
				case TrainingSkill.HEALTH:
					healthDisplay.text = temp.health > 0
						? "+" + temp.health + "%"
						: "--";
					break;
				case TrainingSkill.MEDEVAC:
					medEvacDisplay.text = temp.medEvac > 0
						? "+" + temp.medEvac + "%"
						: "--";
					break;
			}
		}

		private void RefreshUnitDisplays()
		{
			_navigationItem.Refresh(
				Models.town.training[_currentUnitType],
				_training[_currentUnitType]
			);

			unitDisplay.unit.Refresh(
				Models.town.training[_currentUnitType],
				_training[_currentUnitType]
			);
		}

		private void RefreshDirtyDependentButtons()
		{
			// Save is enabled only while the copy differs from the saved training. Reset-all needs
			// points spent anywhere, and reset-unit needs saved points on the selected unit.
			saveButton.interactable = IsTrainingModified();

			bool showRevertAll = Models.town.HasTrainingPointsSpent();
			resetAllButton.gameObject.SetActive(showRevertAll);
			resetAllCosts.gameObject.SetActive(showRevertAll);

			bool showRevertUnit = !string.IsNullOrEmpty(_currentUnitType) && Models.town.training[_currentUnitType].total > 0;
			resetUnitButton.gameObject.SetActive(showRevertUnit);
			resetUnitCosts.gameObject.SetActive(showRevertUnit);
		}

		private bool IsTrainingModified()
		{
			// Before the copy exists, nothing counts as modified.
			if (_training == null)
				return false;
			
			foreach (KeyValuePair<string, UnitTraining> kvp in Models.town.training)
			{
				// Stops at the first unit whose saved and local training differ.
				if ( ! kvp.Value.Equals(_training[kvp.Key])) {
					return true;
				}
			}

			return false;
		}

		private void OnButtonClick(TrainingSkill skill, Direction direction)
		{
			if ( ! CheckButtonAction(skill, direction))
			{
				return;
			}

			Sound.BUTTON.Play();

			switch (skill)
			{
				case TrainingSkill.POWER:
					ModifySkill(skill, direction);
					break;
				case TrainingSkill.HEALTH:
					ModifySkill(skill, direction);
					break;
				case TrainingSkill.MEDEVAC:
					ModifySkill(skill, direction);
					break;
			}

			RefreshDisplay(skill);
			RefreshFreePoints();
			RefreshUnitDisplays();
			RefreshDirtyDependentButtons();
		}

		private bool CheckButtonAction(TrainingSkill skill, Direction direction)
		{
			UnitTraining baseTraining = Models.town.training[_currentUnitType];
			UnitTraining temp = _training[_currentUnitType];

			int baseValue = baseTraining.GetValue(skill);
			int value = temp.GetValue(skill);

			// Lowering is refused at or below the saved value, so only unsaved points can be taken
			// back; saved points need a reset.
			if (direction == Direction.DOWN && value <= baseValue)
			{
				return false;
			}

			if (direction == Direction.UP && _freePoints <= 0)
			{
				return false;
			}

			// Raising also stops at the skill's configured cap from maxSkills.
			if (
				(direction == Direction.UP && value >= maxSkills[skill.ToString()])
				||
				(direction == Direction.DOWN && value <= 0)
			)
			{
				return false;
			}

			return true;
		}

		private void ModifySkill(TrainingSkill skill, Direction direction)
		{
			UnitTraining temp = _training[_currentUnitType];

			// Each click moves exactly one point between the skill and _freePoints.
			if (direction == Direction.UP)
			{
				temp.IncreaseValue(skill);
				_freePoints--;
			}
			else
			{
				temp.DecreaseValue(skill);
				_freePoints++;
			}
		}

		public void OnPowerUp()
		{
			OnButtonClick(TrainingSkill.POWER, Direction.UP);
		}

		public void OnPowerDown()
		{
			OnButtonClick(TrainingSkill.POWER, Direction.DOWN);
		}

		public void OnHealthUp()
		{
			OnButtonClick(TrainingSkill.HEALTH, Direction.UP);
		}

		public void OnHealthDown()
		{
			OnButtonClick(TrainingSkill.HEALTH, Direction.DOWN);
		}

		public void OnMedEvacUp()
		{
			OnButtonClick(TrainingSkill.MEDEVAC, Direction.UP);
		}

		public void OnMedEvacDown()
		{
			OnButtonClick(TrainingSkill.MEDEVAC, Direction.DOWN);
		}

		public void OnClickRevertAll()
		{
			// Sums the unsaved points to give back across all units, replacing each copy with a
			// clone of the saved training.
			int revertPoints = 0;

			foreach (KeyValuePair<string, UnitTraining> kvp in Models.town.training)
			{
				revertPoints += _training[kvp.Key].total - kvp.Value.total;
				_training[kvp.Key] = kvp.Value.Clone();
			}

			_freePoints += revertPoints;
			RefreshFreePoints();
			RefreshDirtyDependentButtons();

			// Leaves the window with no unit selected and refreshes the navigation list.
			Disable();
			Navigation.Refresh();
		}

		public void OnClickRevertUnit()
		{
			UnitTraining baseTraining = Models.town.training[_currentUnitType];
			// Returns only the selected unit's unsaved points; for example, local 7 against saved
			// 4 gives back 3.
			_freePoints += _training[_currentUnitType].total - baseTraining.total;
			_training[_currentUnitType] = baseTraining.Clone();

			RefreshDisplay();
		}

		/// <summary>
		/// After a full reset, the copy and free points are rebuilt from the town model, discarding
		/// any unsaved edits.
		/// </summary>
		private void OnResetAllReturn(DefaultResult result)
		{
			PrepareTempTraining();
			_freePoints = Models.town.trainingPointsFree;
			RefreshDisplay();
			Navigation.Refresh();
		}

		public void OnClickResetAll()
		{
			// A positive coin price, set in RefreshResetTexts, means money is short, so the reset
			// is bought with coins after confirmation.
			if (_resetAllCoins > 0)
			{
				Dialog.ConfirmBuy(_resetAllCoins, updateSuccess: new BuyAndStartTrainingReset("all").SetOnSuccess(OnResetAllReturn));
			}
			else
			{
				new BuyTrainingReset("all").Run(OnResetAllReturn);
			}

		}

		private void OnResetUnitReturn(DefaultResult result)
		{
			// Only the selected unit is re-synced: its unsaved points are added back before its
			// copy is replaced by the saved training.
			_freePoints += _training[_currentUnitType].total - Models.town.training[_currentUnitType].total;
			_training[_currentUnitType] = Models.town.training[_currentUnitType].Clone();
			RefreshDisplay();
		}

		public void OnClickResetUnit()
		{
			if (_resetUnitCoins > 0)
			{
				Dialog.ConfirmBuy(_resetUnitCoins, updateSuccess: new BuyAndStartTrainingReset(_currentUnitType).SetOnSuccess(OnResetUnitReturn));
			}
			else
			{
				new BuyTrainingReset(_currentUnitType).Run(OnResetUnitReturn);
			}
		}

		public void OnClickSave()
		{
			// Sends the whole local copy; on completion, the display and navigation are refreshed.
			new SetTraining(_training).Run(delegate
			{
				RefreshDisplay();
				Navigation.Refresh();
			});
		}
	}
}
