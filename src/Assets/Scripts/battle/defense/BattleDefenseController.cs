/*
 * Runs the screen where the player places defense units on fixed positions around the town. On
 * enable it fills each position from the town's saved unit counts and position map. It keeps a
 * name plate, a save button and a saved-state marker in step with what is placed. Tapping a
 * position opens a unit page, whose submit returns through OnUnitPageSubmit to place, change or
 * remove a unit. Saving runs a SetTownDefense action only when the placement or boosters differ
 * from the town model.
 */
using System.Linq;
using battle;
using drataVio.core;
using drataVio.core.actions;
using drataVio.global;
using drataVio.models;
using static drataVio.models.Constants;
using drataVio.models.profiles;
using prefabs;
using drataVio.town;
using drataVio.tutorial;
using scene;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;

namespace battle.defense {
    public class BattleDefenseController : MonoBehaviour {
        public BattleController battleController;
        public Transform spawnPoint;
        public DefensePositionController[] positions;
        public Transform defaultShootAtPoint;
        public BattlePartyOverlayController ownNamePlate;
        public Button saveButton;
        public GameObject saveStateImage;
        public BoosterController booster;
        public UnitUiController unitUiDefenderPrefab;

        /// <summary>
        /// Screen point where the current touch began; a later tap is accepted only within 100
        /// pixels of it.
        /// </summary>
        private Vector2 _touchStartPos;
        private bool _enabled;

        /// <summary>
        /// Positions are filled before the plate and saved marker are computed, since both read the
        /// placed unit models; the change handlers stay gated until subscriptions are done.
        /// </summary>
        private void OnEnable() {
            UiController.overlay.feedback.AddTutorialStep(Tutorial.DefenseStep())
                .Show();

            UiController.headUpDisplay.Show(HeadUpDisplayController.View.DEFENCE);

            InitPositions();
            UpdateUiComponents();
            UpdateSaveState();

            _enabled = false;
            // Town interaction stays blocked while this screen is active and is restored in
            // OnDisable.
            GameController.instance.town.AllowInteraction(false);

            // register for changes
            ChangeEventSource<Town>.Changed += OnTownChange;
            BoosterButtonController.Changed += OnBoosterChanged;
            _enabled = true;
        }

        private void OnDisable() {
            ChangeEventSource<Town>.Changed -= OnTownChange;
            BoosterButtonController.Changed -= OnBoosterChanged;
            
            UiController.headUpDisplay.Hide(HeadUpDisplayController.View.DEFENCE);
            GameController.instance.town.AllowInteraction(true);
            // With every unit removed, the next OnEnable rebuilds the placement from the saved
            // town data.
            Clear();
        }

        private void OnTownChange(object sender, ChangedArgs<Town> args) {
            if (!_enabled) {
                return;
            }

            UpdateUiComponents();
            UpdateSaveState();
        }

        private void OnBoosterChanged() {
            if (!_enabled) {
                return;
            }

            UpdateSaveState();
        }

        private void UpdateSaveState() {
            // The marker is visible only when neither units nor boosters differ from the stored
            // state.
            saveStateImage.SetActive(!UnitsDirty() && !booster.dirty);
        }

        /// <summary>
        /// Compares each position's placed unit with what the town stores for that position's type.
        /// typeByPosition inverts the town's type-to-position map, so each position must belong to
        /// exactly one type and every configured position must appear there, or ToDictionary or the
        /// indexer throws. Empty with zero stored counts as matching, and a unit with amount 0
        /// counts as empty. Placed with none stored, stored with none placed, or a different type
        /// or amount counts as a change: 10 stored and 8 placed returns true.
        /// </summary>
        private bool UnitsDirty() {
            var townUnits = Models.town.GetUnits();
            var typeByPosition = Models.town.defensePositions.ToDictionary(e => e.Value, e => e.Key);
            for (int i = 0, l = positions.Length; i < l; i++) {
                var position = GetPosition(i);
                var unitType  = typeByPosition[position.con.position];
                var unitAmount = townUnits[unitType];
                var occupied = position.unitModel != null && position.unitModel.amount > 0;
                var stationed = unitAmount > 0;
                if (!occupied && !stationed) {
                    continue;
                }
                if (occupied && !stationed) {
                    return true;
                }
                if (!occupied && stationed) {
                    return true;
                }
                if (position.unitModel.type != unitType || position.unitModel.amount != unitAmount) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Configures a position the first time it is requested, using the configured defense
        /// position at the same index, so the array order must match that configuration.
        /// </summary>
        private DefensePositionController GetPosition(int index) {
            var position = positions[index];
            if (position.con == null) {
                position.SetData(this, BattlePartyType.OWN, Models.con.defensePositions[index]);
            }
            return position;
        }

        /// <summary>
        /// A type with zero stored units leaves its position empty, because SetUnitToPosition
        /// ignores a zero count.
        /// </summary>
        private void InitPositions() {
            ownNamePlate.SetData(Models.user, 0);

            var townUnits = Models.town.GetUnits();
            var typeByPosition = Models.town.defensePositions.ToDictionary(e => e.Value, e => e.Key);
            for (int i = 0, l = positions.Length; i < l; i++) {
                var position = GetPosition(i);
                var unitType  = typeByPosition[position.con.position];
                var unitAmount = townUnits[unitType];
                SetUnitToPosition(position, unitType, unitAmount);
            }
        }

        public void Clear() {
            foreach (var position in positions) {
                position.RemoveUnit();
            }
        }

        /// <summary>
        /// Fills the plate with the total defense units, the units placed and the units still free;
        /// with 50 total and 30 placed they read 50, 30 and 20. The save button shows only while
        /// something is placed.
        /// </summary>
        private void UpdateUiComponents() {
            var assigned = positions.Sum(e => e.unitModel == null ? 0 : e.unitModel.amount);
            
            var max = UnitClass.DEFENSE.GetUnitCount();
            
            ownNamePlate.start.text = max.ToString();
            ownNamePlate.losses.text = assigned.ToString();
            ownNamePlate.current.text = (max - assigned).ToString();

            saveButton.SetActive(assigned > 0);
        }

        /// <summary>
        /// An occupied position passes validation at once, since its type can still be changed. An
        /// empty one needs at least one unlocked defense type that is not placed elsewhere.
        /// </summary>
        public void OpenBattleDefenceUnitPage(DefensePositionController position) {
            if (UnitClass.DEFENSE.GetUnitCount() <= 0) {
                Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("errNoDefenseUnits"));
                return;
            }

            // validation
            var unassignedTypeFound = position.unitModel != null;
            foreach (var unit in Models.con.defenseUnits) {
                if (IsTypeAssigned(unit.type) || !unit.IsUnlocked()) {
                    continue;
                }
                unassignedTypeFound = true;
                break;
            }
            if (!unassignedTypeFound) {
                return;
            }
            
            var currentAssigned = positions.Sum(e => e.unitModel == null ? 0 : e.unitModel.amount);
            
            // maxUnits is what remains unplaced and excludes this position's own units. An empty
            // position needs at least one free unit, but an occupied one opens even at 0, as with
            // 40 total and 40 placed.
            var maxUnits = UnitClass.DEFENSE.GetUnitCount() - currentAssigned;
            if (maxUnits <= 0 && position.unitModel == null) {
                return;
            }

            Window.Show<BattleDefenseUnitPage>("battleDefenseUnit", delegate(BattleDefenseUnitPage page) {
                page.SetData(this, position, maxUnits);
            });
        }

       /// <summary>
       /// Callback from the unit page; refreshes the plate and saved marker after the change.
       /// </summary>
       public  void OnUnitPageSubmit(PositionController positionController, string unitType, int unitNumber) {
            SetUnitToPosition(positionController, unitType, unitNumber);
            UpdateUiComponents();
            UpdateSaveState();
        }

        /// <summary>
        /// A count of 0 removes any unit. The same type only has its amount changed on the existing
        /// model. A different type removes the old unit and falls through to create a new one.
        /// </summary>
        private void SetUnitToPosition(PositionController positionController, string unitType, int unitNumber) {
            if (positionController.unitModel != null) {
                if (unitNumber == 0) {
                    positionController.RemoveUnit();
                    return;
                }
                if (positionController.unitModel.type == unitType) {
                    positionController.unitModel.amount = unitNumber;
                    return;
                }
                positionController.RemoveUnit();
            }

            if (unitNumber == 0) {
                return;
            }

            // The new unit runs to its spot and, once it arrives, turns toward
            // defaultShootAtPoint.
            var battleUnitModel = new BattleUnitModel(BattlePartyType.OWN, unitType, unitNumber);
            var unitController = positionController.SetUnit(BattleController.UnitPrefabType.PLAYER,
                battleUnitModel, true);
            unitController.RotateUiToCamera(battleController.worldCamera);
            unitController.SetRotationToTargetPosition();
            unitController.RunToCurrentPosition();
            unitController.OnDestinationReached += delegate(UnitController unit) {
                var direction = defaultShootAtPoint.position - unitController.transform.position;
                unitController.SetRotation(Quaternion.LookRotation(direction));
            };
           
            // A null display is logged and setup stops there, leaving the unit placed but without
            // amount UI.
            var battleUnitDisplayUi = unitController.SetDisplayUi(unitUiDefenderPrefab);
            if (battleUnitDisplayUi == null) {
                Debug.LogError("unit ui is not type of BattleDefenseUnitUi");
                return;
            }
            battleUnitDisplayUi.ShowAmount();
            battleUnitDisplayUi.ShowFullInfo();
            // The bar scales to the total defense count, so it shows this unit's share of all
            // defense units.
            battleUnitDisplayUi.SetData(battleUnitModel, UnitClass.DEFENSE.GetUnitCount());
            battleUnitDisplayUi.SetSkin(Models.user.currentSkin);
        }

        public void OnSaveButtonClicked() {
            if (!positions.Any(e => e.unitModel != null)) {
                return;
            }

            if (!UnitsDirty() && !booster.dirty) {
                return;
            }

            var boosters = booster.GetActiveBoosters();
            
            // Both maps are keyed by unit type, so each type must occupy at most one position; a
            // repeated type makes ToDictionary throw.
            var action = new SetTownDefense(
                positions.Where(e => e.unitModel != null).ToDictionary(e => e.unitModel.type, e => e.unitModel.amount),
                positions.Where(e => e.unitModel != null).ToDictionary(e => e.unitModel.type, e => e.con.position),
                boosters
            );
            action.Run();
        }

        // touch
        private void Update() {
            // A touch that begins records its start. A later frame that IsNonUIClick accepts
            // counts as a tap only if it moved less than 100 pixels, so drags are ignored.
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) {
                _touchStartPos = Input.GetTouch(0).position;
            } else if (Utilities.IsNonUIClick()) {
                if (Vector2.Distance(_touchStartPos, Input.GetTouch(0).position) < 100.0f) {
                    ProcessTouch(Input.GetTouch(0).position);
                }
            }
        }

        /// <summary>
        /// Casts up to 100 world units from the main camera and passes the click to the position
        /// hit, but only if its collider is tagged battlePosition.
        /// </summary>
        private static void ProcessTouch(Vector2 pos) {
            var ray = Camera.main.ScreenPointToRay(pos);

            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100.0f)) {
                if (!hit.transform.CompareTag("battlePosition")) {
                    return;
                }

                var positionController = hit.transform.GetComponent<DefensePositionController>();
                positionController.OnClick();
            }
        }

        /// <summary>
        /// Checks type only, not amount, so a placed unit counts even at amount 0.
        /// </summary>
        public bool IsTypeAssigned(string unitType) {
            return positions.Any(e => e.unitModel != null && e.unitModel.type == unitType);
        }
    }
}
