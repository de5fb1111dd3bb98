/*
 * SetData stores the target and return flags, clears both sides, sets up the own start positions,
 * places the opponent's units and refreshes the unit counts. A tap found by Update's raycast
 * reaches StartPositionController.OnClick, which opens the unit page through
 * OpenBattleStartUnitPage. OnUnitPageSubmit places the chosen type and amount.
 * OnStartButtonClicked sends every filled position to StartBattle and plays the result. Town
 * changes refresh the counts while a target is set, and disabling the screen clears all units.
 */
using System.Collections.Generic;
using System.Linq;
using battle;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using static drataVio.models.Constants;
using drataVio.models.profiles;
using prefabs;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;

namespace battle.start {
    /// <summary>
    /// The screen before an attack: the opponent's units stand at their positions, the player assigns own units
    /// (and boosters) to the start positions and launches the attack (StartBattle), which is then played.
    /// </summary>
    public class BattleStartController : MonoBehaviour {
        /// <summary>
        /// Supplies the world camera, the attacker spawn point and the battle playback that this
        /// screen hands over to.
        /// </summary>
        public BattleController battleController;
        /// <summary>
        /// Index i matches Models.con.battlePositions[i]. GetPosition sets each position up on
        /// first use.
        /// </summary>
        public StartPositionController[] positions;
        /// <summary>
        /// Indexed by the position numbers in the target's positions map, which match
        /// Models.con.defensePositions.
        /// </summary>
        public PositionController[] opponentPositions;
        public Transform defaultShootAtPoint;
        public BattlePartyOverlayController ownNamePlate;
        public BattlePartyOverlayController opponentNamePlate;
        public Button startButton;
        public BoosterController booster;
        public UnitUiController unitUiAttackerPrefab;
        public UnitUiController unitUiDefenderPrefab;

        private BattleTargetModel _target;
        /// <summary>
        /// Kept from SetData and passed on to ShowBattlePlay once the battle starts.
        /// </summary>
        private BattleReturnFlag _returnFlags;
        /// <summary>
        /// Screen point where the current touch began, used to tell a tap from a drag.
        /// </summary>
        private Vector2 _touchStartPos;

        private void OnEnable() {
            UiController.headUpDisplay.Show(HeadUpDisplayController.View.START);
            // Subscribed in OnEnable and removed in OnDisable, so a disabled screen ignores town
            // changes.
            ChangeEventSource<Town>.Changed += OnTownChange;
        }

        private void OnDisable() {
            ChangeEventSource<Town>.Changed -= OnTownChange;

            UiController.headUpDisplay.Hide(HeadUpDisplayController.View.START);
            Clear();
        }

        private void OnTownChange(object sender, ChangedArgs<Town> args) {
            // Before SetData there is nothing to count, so town changes are ignored.
            if (_target == null) {
                return;
            }

            UpdateUiComponents();
        }

        public void SetData(BattleTargetModel target, BattleReturnFlag returnFlags) {
            _target = target;
            _returnFlags = returnFlags;

            // Clear must run first so units from a previous target do not stay. InitOpponent reads
            // _target, which is set just above.
            Clear();
            InitPositions();
            InitOpponent();
            UpdateUiComponents();
        }

        public void Clear() {
            foreach (var position in positions) {
                position.RemoveUnit();
            }

            foreach (var position in opponentPositions) {
                position.RemoveUnit();
            }
        }

        private StartPositionController GetPosition(int index) {
            var position = positions[index];
            // A position whose con is null has never been set up. Each
            // StartPositionController.SetData adds another OnCameraReady handler, so this guard
            // keeps it to one setup per position.
            if (position.con == null) {
                position.SetData(this, BattlePartyType.OWN, Models.con.battlePositions[index]);
            }
            return position;
        }

        private void InitPositions() {
            ownNamePlate.SetData(Models.user, UnitClass.BATTLE.GetUnitCount());

            for (int i = 0, l = positions.Length; i < l; i++) {
                GetPosition(i);
            }
        }

        private void InitOpponent() {
            // The opponent total sums every amount in units, including types that have no
            // position.
            opponentNamePlate.SetData(_target.profile, _target.units.Values.Sum());

            var prefabType = BattleController.GetUnitPrefabType(_target.profile);
            var user = _target.profile as IUserProfile;

            // Maps unit type to position index. An entry is skipped when its type has no amount
            // above 0 or its index lies outside opponentPositions; with 5 positions, index 5 is
            // skipped.
            foreach (var entry in _target.positions) {
                int amount;
                if (!_target.units.TryGetValue(entry.Key, out amount) || amount <= 0) {
                    continue;
                }
                if (entry.Value < 0 || entry.Value >= opponentPositions.Length) {
                    continue;
                }

                var position = opponentPositions[entry.Value];
                position.SetData(battleController, BattlePartyType.OPPONENT, Models.con.defensePositions[entry.Value]);

                var unitModel = new BattleUnitModel(BattlePartyType.OPPONENT, entry.Key, amount);
                var unitController = position.SetUnit(prefabType, unitModel, false);
                unitController.RotateUiToCamera(battleController.worldCamera);
                // Turns the defender toward the attacker spawn point.
                unitController.SetRotation(Quaternion.LookRotation(
                    battleController.attackerSpawnPoint.transform.position - unitController.transform.position));
                // Only user profiles carry a group, so other profile kinds get no group patch.
                if (user != null) {
                    unitController.SetGroupPatch(user.group);
                }

                var unitUi = unitController.SetDisplayUi(unitUiDefenderPrefab);
                unitUi.ShowAmount();
                unitUi.ShowFullInfo();
                unitUi.SetData(unitModel);
                unitUi.SetSkin(_target.skin);
            }
        }

        private void UpdateUiComponents() {
            // The plate shows the total, the assigned units in the losses field and the remainder
            // as current. For example, a total of 120 with positions of 50 and 30 shows 120, 80
            // and 40.
            var assigned = positions.Sum(e => e.unitModel == null ? 0 : e.unitModel.amount);

            var max = UnitClass.BATTLE.GetUnitCount();

            ownNamePlate.start.text = max.ToString();
            ownNamePlate.losses.text = assigned.ToString();
            ownNamePlate.current.text = (max - assigned).ToString();
        }

        public void OpenBattleStartUnitPage(StartPositionController position) {
            if (UnitClass.BATTLE.GetUnitCount() <= 0) {
                Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("errNoBattleUnits"));
                return;
            }

            // validation
            var unassignedTypeFound = position.unitModel != null;
            foreach (var unit in Models.con.battleUnits) {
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

            // Units still free across all positions. With 100 units all assigned, an empty
            // position returns here, while an occupied one still opens with a max of 0.
            var maxUnits = UnitClass.BATTLE.GetUnitCount() - currentAssigned;
            if (maxUnits <= 0 && position.unitModel == null) {
                return;
            }

            Window.Show<BattleStartUnitPage>("battleStartUnit", delegate(BattleStartUnitPage page) {
                page.SetData(this, position, maxUnits);
            });
        }

        public void OnUnitPageSubmit(PositionController positionController, string unitType, int unitNumber) {
            SetUnitToPosition(positionController, unitType, unitNumber);
            UpdateUiComponents();
        }

        /// <summary>
        /// Four cases: an occupied position with 0 removes the unit; the same type only changes the
        /// amount on the existing model without respawning; a different type removes the old unit
        /// and spawns a new one; an empty position with 0 does nothing.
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

            var battleUnitModel = new BattleUnitModel(BattlePartyType.OWN, unitType, unitNumber);
            var unitController = positionController.SetUnit(BattleController.UnitPrefabType.PLAYER,
                battleUnitModel, true);
            unitController.RotateUiToCamera(battleController.worldCamera);
            unitController.SetRotationToTargetPosition();
            // The unit runs to its position and turns toward defaultShootAtPoint once it arrives.
            unitController.RunToCurrentPosition();
            unitController.OnDestinationReached += delegate(UnitController unit) {
                var direction = defaultShootAtPoint.position - unitController.transform.position;
                unitController.SetRotation(Quaternion.LookRotation(direction));
            };
            unitController.SetGroupPatch(Models.user.group);

            var battleUnitDisplayUi = unitController.SetDisplayUi(unitUiAttackerPrefab);
            battleUnitDisplayUi.ShowAmount();
            battleUnitDisplayUi.ShowFullInfo();
            battleUnitDisplayUi.SetData(battleUnitModel, UnitClass.BATTLE.GetUnitCount());
            battleUnitDisplayUi.SetSkin(Models.user.currentSkin);
        }

        public void OnStartButtonClicked() {
            if (_target == null) {
                return;
            }

            // Only positions holding more than 0 units are sent.
            var assigned = positions.Where(e => e.unitModel != null && e.unitModel.amount > 0).ToList();
            if (assigned.Count == 0) {
                Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("errNoAttackUnits"));
                return;
            }

            var defender = _target.profile as IUserProfile;
            // Copied into a local so the callback uses the flags that were set when the button was
            // clicked.
            var returnFlags = _returnFlags;

            // Both dictionaries are keyed by unit type, so each type may stand on only one
            // position, or ToDictionary throws. The defender id is 0 when the target is not a user
            // profile.
            new StartBattle(
                _target.sectorID,
                assigned.ToDictionary(e => e.unitModel.type, e => e.unitModel.amount),
                assigned.ToDictionary(e => e.unitModel.type, e => e.con.position),
                booster.GetActiveBoosters(),
                defender == null ? 0 : defender.userID,
                _target.originalBattleID
            )
                .SetButton(startButton)
                .Run(delegate(GetBattleInfo.Result result) {
                    battleController.ShowBattlePlay(result, returnFlags);
                });
        }

        // touch
        private void Update() {
            // A touch that starts records its point. A later non-UI click counts as a tap only if
            // it lies within 100 screen pixels of that point, so drags are ignored.
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) {
                _touchStartPos = Input.GetTouch(0).position;
            } else if (Utilities.IsNonUIClick()) {
                if (Vector2.Distance(_touchStartPos, Input.GetTouch(0).position) < 100.0f) {
                    ProcessTouch(Input.GetTouch(0).position);
                }
            }
        }

        private void ProcessTouch(Vector2 pos) {
            var ray = battleController.worldCamera.ScreenPointToRay(pos);

            RaycastHit hit;
            // Rays reach 100 units. Only hits tagged battlePosition with a StartPositionController
            // that has been set up react.
            if (Physics.Raycast(ray, out hit, 100.0f)) {
                if (!hit.transform.CompareTag("battlePosition")) {
                    return;
                }

                var positionController = hit.transform.GetComponent<StartPositionController>();
                if (positionController != null && positionController.con != null) {
                    positionController.OnClick();
                }
            }
        }

        public bool IsTypeAssigned(string unitType) {
            return positions.Any(e => e.unitModel != null && e.unitModel.type == unitType);
        }
    }
}
