/*
 * Replays a recorded battle between an attacker and a defender party. SetData stores the battle
 * result and calls ShowScreenPlay, which places each side's starting units on stage 0 of its
 * PositionStages and fills the name plates. It then converts the raw turn triples into BattleTurn
 * objects and starts a BattlePlay coroutine. That coroutine fires each turn's shooting sequences
 * and moves both parties through the three stages at thirds of the turn list. It then waits for
 * the server end time and a decided winner before OnFinishBattlePlay shows the report or hides the
 * battle view, while report events for the same battle replace the stored result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using drataVio;
using drataVio.core.actions;
using drataVio.core.serverEvent;
using drataVio.models;
using static drataVio.models.Constants;
using drataVio.models.profiles;
using UnityEngine;
using UnityEngine.Events;

namespace battle.play {
    public class BattlePlayController : MonoBehaviour {
        /// <summary>
        /// The three sets of positions a party moves through during playback. The arrays are
        /// parallel, so slot i in each stage is the same unit's spot at a later point of the
        /// battle, and stage 0 is where units are first placed.
        /// </summary>
        [Serializable]
        public class PositionStages {
            public PositionController[] stage0;
            public PositionController[] stage1;
            public PositionController[] stage2;

            /// <summary>
            /// Starts at 0 and is reset to 0 by Clear; only Switch changes it otherwise.
            /// </summary>
            public int currentStageIndex { get; private set; }

            public PositionController[] Current() {
                return GetByIndex(currentStageIndex);
            }

            /// <summary>
            /// Throws if any of the three arrays is unassigned, even when the requested one is set,
            /// and for any index outside 0 to 2.
            /// </summary>
            private PositionController[] GetByIndex(int stageIndex) {
                if (stage0 == null || stage1 == null || stage2 == null) {
                    throw new InvalidOperationException("not all stages are set - stage0 = " + stage0 + "" +
                        ", stage1 = " + stage1 + ", stage2 = " + stage2);
                }

                switch (stageIndex) {
                case 0:
                    return stage0;
                case 1:
                    return stage1;
                case 2:
                    return stage2;
                default:
                    throw new InvalidOperationException("stage index has to be between (inclusive) 0 and 2");
                }
            }

            /// <summary>
            /// Moves each unit from slot i of the current stage to slot i of the target stage and
            /// starts it running there; empty slots return null and are skipped. The target array
            /// must be at least as long as the current one, or indexing throws. The index is
            /// updated only after the loop, so Current() still returns the source stage during the
            /// moves.
            /// </summary>
            public void Switch(int stageIndex) {
                PositionController[] source = Current();
                PositionController[] target = GetByIndex(stageIndex);
                for (var i = 0; i < source.Length; i++) {
                    var fromPos = source[i];
                    var toPos = target[i];
                    UnitController unitController = fromPos.MoveUnitTo(toPos);
                    if (unitController == null) {
                        continue;
                    }

                    unitController.RunToCurrentPosition();
                }

                currentStageIndex = stageIndex;
            }

            /// <summary>
            /// Gives slot i of all three stages the same entry positions[i], so positions needs at
            /// least stage0.Length items, and stage1 and stage2 need at least as many slots as
            /// stage0.
            /// </summary>
            public void SetData(BattleController battleController, BattlePartyType type, List<UnitPosition> positions) {
                for (var i = 0; i < stage0.Length; i++) {
                    stage0[i].SetData(battleController, type, positions[i]);
                    stage1[i].SetData(battleController, type, positions[i]);
                    stage2[i].SetData(battleController, type, positions[i]);
                }
            }

            /// <summary>
            /// Removes units from every slot of all three stages and returns to stage 0, ready for
            /// the next SetupAttacker or SetupDefender call.
            /// </summary>
            public void Clear() {
                currentStageIndex = 0;
                var allStages = new List<PositionController[]>();
                allStages.Add(stage0);
                allStages.Add(stage1);
                allStages.Add(stage2);
                foreach (PositionController[] stage in allStages) {
                    foreach (PositionController positionController in stage) {
                        positionController.RemoveUnit();
                    }
                }
            }
        }

        /// <summary>
        /// Sequencer for the whole replay: holds the turns in order, runs them one after another in
        /// a coroutine on the controller, and calls OnFinishBattlePlay at the end.
        /// </summary>
        private class BattlePlay {
            public const float BATTLE_TURN_SEC = 6.0f;

            public enum STATE {
                STOP, PLAYING, DONE
            }

            /// <summary>
            /// Index of the next turn to run. It is advanced as each turn is taken, so it also
            /// counts the turns already started.
            /// </summary>
            private int _currentIndex;
            private BattleTurn _current;
            private List<BattleTurn> _battleTurns = new List<BattleTurn>();

            public BattlePlay() {
                state = STATE.STOP;
            }

            public STATE state { get; private set; }

            public void AddTurn(BattleTurn battleTurn) {
                _battleTurns.Add(battleTurn);
            }

            /// <summary>
            /// An out-of-range index is ignored, and the previous position is kept, which is 0 for
            /// a new instance. The coroutine runs on the controller's MonoBehaviour, so the
            /// controller's StopAllCoroutines in Clear or SetData halts it.
            /// </summary>
            public void Play(BattlePlayController controller, int index = 0) {
                if (index >= 0 && index < _battleTurns.Count) {
                    _currentIndex = index;
                }

                state = STATE.PLAYING;
                controller.StartCoroutine(Run(controller));
            }

            public IEnumerator Run(BattlePlayController controller) {
                if (!IsPlaying()) {
                    yield return null;
                }

                // Gives a short pause, then waits until no unit on either side is still running to
                // its spot, such as the units sent to their slots by SetupAttacker and
                // SetupDefender.
                yield return new WaitForSeconds(1.0f);
                while (controller.attackerStages.Current().Any(e => e.unitModel != null && e.GetUnit().running)) {
                    yield return new WaitForSeconds(0.1f);
                }

                while (controller.defenderStages.Current().Any(e => e.unitModel != null && e.GetUnit().running)) {
                    yield return new WaitForSeconds(0.1f);
                }

                while (_currentIndex < _battleTurns.Count) {
                    _current = _battleTurns.ElementAt(_currentIndex++);

                    // All shooting sequences of a turn run in parallel. The wait below lasts as
                    // long as the longest sequence, at 2.5 seconds per shot.
                    _current.StartAttackerCoroutines(controller);
                    _current.StartDefenderCoroutines(controller);
                    yield return new WaitForSeconds(_current.GetTurnSec());

                    // Moves to the next stage once the turns played reach that stage's third of
                    // the list, using integer division. With 9 turns, after turn 3 the check 1*9/3
                    // = 3 <= 3 moves to stage 1, and after turn 6 the check 2*9/3 = 6 moves to
                    // stage 2. With 10 turns the thresholds are also 3 and 6. No switch happens
                    // after the last turn, and the attacker's stage index decides for both sides.
                    if (_currentIndex < _battleTurns.Count && controller.attackerStages.currentStageIndex < 2 &&
                        (controller.attackerStages.currentStageIndex + 1) * _battleTurns.Count / 3 <= _currentIndex) {
                        // Defenders move first and attackers follow half a second later.
                        var nextStageIndex = controller.attackerStages.currentStageIndex + 1;
                        controller.defenderStages.Switch(nextStageIndex);
                        yield return new WaitForSeconds(0.5f);
                        controller.attackerStages.Switch(nextStageIndex);
                    }

                    // Waits until every unit of both sides has stopped running before the next
                    // turn starts shooting.
                    PositionController[] currentStage = controller.attackerStages.Current();
                    while (currentStage.Any(e => e.unitModel != null && e.GetUnit().running)) {
                        yield return new WaitForSeconds(0.1f);
                    }

                    currentStage = controller.defenderStages.Current();
                    while (currentStage.Any(e => e.unitModel != null && e.GetUnit().running)) {
                        yield return new WaitForSeconds(0.1f);
                    }
                }

                state = STATE.DONE;

                // After a pause, waits until server time passes the battle's end time. If no
                // winner is set yet, it requests a refresh and polls until the stored result shows
                // one. The loops read controller._battle on every check, so a replacement made by
                // OnBattleReportEvent ends them.
                yield return new WaitForSeconds(3.0f);
                while (controller._battle.dtEnd > App.ServerNow) {
                    yield return new WaitForSeconds(0.1f);
                }

                if (controller._battle.winner == "none") {
                    new Refresh().Run();
                    while (controller._battle.winner == "none") {
                        yield return new WaitForSeconds(0.1f);
                    }
                }

                controller.OnFinishBattlePlay();
            }

            public bool IsPlaying() {
                return state == STATE.PLAYING;
            }
        }

        /// <summary>
        /// One turn of the replay: for each unit that shoots, its list of shots in order, kept
        /// separately for attackers and defenders.
        /// </summary>
        private class BattleTurn {
            /// <summary>
            /// Length of one shot. It is used both as the ShootAt duration and as the pause before
            /// the same unit's next shot.
            /// </summary>
            public const float BATTLE_SUBTURN_SEC = 2.5f;

            private readonly List<List<BattleRoundAtomicPlay>> _attackerPlays = new List<List<BattleRoundAtomicPlay>>();
            private readonly List<List<BattleRoundAtomicPlay>> _defenderPlays = new List<List<BattleRoundAtomicPlay>>();

            public void AddAttackerPlay(List<BattleRoundAtomicPlay> play) {
                _attackerPlays.Add(play);
            }

            public void AddDefenderPlay(List<BattleRoundAtomicPlay> play) {
                _defenderPlays.Add(play);
            }

            public void StartAttackerCoroutines(BattlePlayController controller) {
                foreach (List<BattleRoundAtomicPlay> subTurns in _attackerPlays) {
                    controller.StartCoroutine(UnitPlayCoroutine(controller, subTurns));
                }
            }

            public void StartDefenderCoroutines(BattlePlayController controller) {
                foreach (List<BattleRoundAtomicPlay> subTurns in _defenderPlays) {
                    controller.StartCoroutine(UnitPlayCoroutine(controller, subTurns));
                }
            }

            /// <summary>
            /// Runs one unit's shots one after another, waiting the duration each shot returns
            /// before starting the next.
            /// </summary>
            private static IEnumerator UnitPlayCoroutine(BattlePlayController controller, List<BattleRoundAtomicPlay> subTurns) {
                foreach (BattleRoundAtomicPlay turn in subTurns) {
                    yield return new WaitForSeconds(turn.Run(controller));
                }
            }

            /// <summary>
            /// Returns the length of the longest shot list on either side. For example, attacker
            /// lists of 2 and 3 shots and a defender list of 1 give 3, so GetTurnSec returns 7.5
            /// seconds. With no lists it returns 0, and the turn takes no time.
            /// </summary>
            public int GetActionCount() {
                var attackMax = 0;
                foreach (List<BattleRoundAtomicPlay> plays in _attackerPlays) {
                    attackMax = Math.Max(attackMax, plays.Count());
                }

                var defenseMax = 0;
                foreach (List<BattleRoundAtomicPlay> plays in _defenderPlays) {
                    defenseMax = Math.Max(defenseMax, plays.Count());
                }

                return Math.Max(attackMax, defenseMax);
            }

            public float GetTurnSec() {
                return BATTLE_SUBTURN_SEC * GetActionCount();
            }
        }

        /// <summary>
        /// A single shot from one unit at another, with the loss it causes.
        /// </summary>
        private class BattleRoundAtomicPlay {
            private readonly UnitController _shooter;
            private readonly UnitController _target;
            private readonly int _damage;

            public BattleRoundAtomicPlay(UnitController shooter, UnitController target, int damage) {
                _shooter = shooter;
                _target = target;
                _damage = damage;
            }

            /// <summary>
            /// Starts the shooting coroutine and returns its duration at once. The damage is
            /// applied to the target's model in the callback passed to ShootAt, using the shooter's
            /// unit config looked up by type in Models.con.units.
            /// </summary>
            public float Run(BattlePlayController controller) {
                controller.StartCoroutine(_shooter.ShootAt(_target, BattleTurn.BATTLE_SUBTURN_SEC, () => {
                    _target.model.ApplyDamage(Models.con.units[_shooter.model.type], _damage);
                }));
                return BattleTurn.BATTLE_SUBTURN_SEC;
            }
        }

        /// <summary>
        /// One raw entry: the unit shot at and the value applied to it as damage.
        /// </summary>
        private sealed class MyTarget {
            public readonly int defenderID;
            public readonly int kills;

            public MyTarget(int defenderID, int kills) {
                this.defenderID = defenderID;
                this.kills = kills;
            }
        }

        /// <summary>
        /// All entries of one shooting unit in a turn, in the order they appear in the raw data.
        /// </summary>
        private sealed class MyAttacker {
            public readonly int attackerID;
            public readonly List<MyTarget> targets = new List<MyTarget>();

            public MyAttacker(int attackerID) {
                this.attackerID = attackerID;
            }

            public void Add(MyTarget target) {
                targets.Add(target);
            }
        }

        /// <summary>
        /// Groups a turn's raw triples by shooting unit, keeping attackers and defenders apart.
        /// </summary>
        private sealed class MyTurnStruct {
            private readonly Dictionary<int, MyAttacker> _attackers = new Dictionary<int, MyAttacker>();
            private readonly Dictionary<int, MyAttacker> _defenders = new Dictionary<int, MyAttacker>();

            public IEnumerable<MyAttacker> attackers {
                get { return _attackers.Values; }
            }

            public IEnumerable<MyAttacker> defenders {
                get { return _defenders.Values; }
            }

            /// <summary>
            /// Expects at least three values: shooter index, target index and kills. Repeated
            /// shooter indexes share one MyAttacker, which appends the targets in order.
            /// </summary>
            public void AddAttacker(int[] raw) {
                AddAttacker(raw[0], new MyTarget(raw[1], raw[2]));
            }

            private void AddAttacker(int attackerID, MyTarget target) {
                MyAttacker find;
                if (!_attackers.TryGetValue(attackerID, out find)) {
                    find = new MyAttacker(attackerID);
                    _attackers.Add(attackerID, find);
                }

                find.Add(target);
            }

            /// <summary>
            /// Works like AddAttacker, but for shots fired by defender units; here the second value
            /// names an attacker unit.
            /// </summary>
            public void AddDefender(int[] raw) {
                AddDefender(raw[0], new MyTarget(raw[1], raw[2]));
            }

            private void AddDefender(int attackerID, MyTarget target) {
                MyAttacker find;
                if (!_defenders.TryGetValue(attackerID, out find)) {
                    find = new MyAttacker(attackerID);
                    _defenders.Add(attackerID, find);
                }

                find.Add(target);
            }
        }

        public BattleController battleController;
        public Transform attackerSpawnPoint;
        public Transform defenderSpawnPoint;
        public PositionStages attackerStages;
        public PositionStages defenderStages;
        public UnitUiController unitUiAttackerPrefab;
        public UnitUiController unitUiDefenderPrefab;
        public BattlePartyOverlayController opponentNamePlate;
        public BattlePartyOverlayController ownNamePlate;

        /// <summary>
        /// Replaced by OnBattleReportEvent when a newer report for the same battle arrives.
        /// BattlePlay reads it through the controller, so it sees the replacement.
        /// </summary>
        private GetBattleInfo.Result _battle;
        private BattlePlay _battlePlay;
        /// <summary>
        /// True when the attacker is a user profile whose id matches the signed-in user; decides
        /// which side counts as OWN.
        /// </summary>
        private bool _isAttacker;
        private bool _isLiveBattle;
        /// <summary>
        /// Attacker units are keyed by the index of their type in Models.con.battleUnits, and
        /// defender units by the index in Models.con.defenseUnits. The turn data refers to units by
        /// these indexes.
        /// </summary>
        readonly Dictionary<int, UnitController> _attackerUnits = new Dictionary<int, UnitController>();
        readonly Dictionary<int, UnitController> _defenderUnits = new Dictionary<int, UnitController>();

        /// <summary>
        /// Shows the play HUD, switches the music and starts listening for report events. OnDisable
        /// undoes each step and also clears playback.
        /// </summary>
        private void OnEnable() {
            scene.ui.UiController.headUpDisplay.Show(scene.ui.HeadUpDisplayController.View.PLAY);
            scene.audio.MusicTrack.BATTLE.Play();
            BattleReportEvent.On += OnBattleReportEvent;
        }

        private void OnDisable() {
            scene.audio.MusicTrack.DEFAULT.Play();
            scene.ui.UiController.headUpDisplay.Hide(scene.ui.HeadUpDisplayController.View.PLAY);
            BattleReportEvent.On -= OnBattleReportEvent;
            Clear();
        }

        private void OnBattleReportEvent(BattleReportEvent e) {
            // Only reports for the battle being shown replace the stored result.
            if (_battle.battleID == e.battle.battleID) {
                _battle = e.battle;
            }
        }

        /// <summary>
        /// Stops the coroutines started on this component, including the playback and shot
        /// routines, then removes the units from all stages and forgets them.
        /// </summary>
        public void Clear() {
            StopAllCoroutines();
            defenderStages.Clear();
            attackerStages.Clear();
            _attackerUnits.Clear();
            _defenderUnits.Clear();
        }

        public void SetData(GetBattleInfo.Result battle) {
            _battle = battle;
            _isAttacker = _battle.attacker is IUserProfile && (_battle.attacker as IUserProfile).userID == Models.user.userID;
            // A battle counts as live when no winner is set yet or its end time is still ahead of
            // server time. OnCloseClick clears this flag, and OnFinishBattlePlay passes it to the
            // report.
            _isLiveBattle = _battle.winner == "none" || _battle.dtEnd > App.ServerNow;

            // Any earlier playback is stopped and replaced with a fresh sequencer before
            // ShowScreenPlay fills it.
            StopAllCoroutines();
            _battlePlay = new BattlePlay();
            ShowScreenPlay();
        }

        private void ShowScreenPlay() {
            // The order matters. Units must be in the dictionaries before SetupBattlePlay looks
            // them up by index, and BattlePlay may start only after its turns are added.
            SetupAttacker();
            SetupDefender();

            SetupOverlayUi();

            SetupBattlePlay();
            _battlePlay.Play(this);
        }

        private void SetupAttacker() {
            // The attacker is OWN only when the signed-in user attacked.
            BattlePartyType type = _isAttacker ? BattlePartyType.OWN : BattlePartyType.OPPONENT;
            BattleController.UnitPrefabType unitPrefabType = BattleController.GetUnitPrefabType(_battle.attacker);
            attackerStages.Clear();
            attackerStages.SetData(battleController, type, Models.con.battlePositions);
            PositionController[] stage = attackerStages.Current();
            // Each entry maps a unit type to a slot index in stage 0, and that index must lie
            // within the stage array. Types without a start amount are not placed.
            foreach (KeyValuePair<string, int> entry in _battle.battle.attacker.positions) {
                int amount;
                if (!_battle.battle.attacker.startUnits.TryGetValue(entry.Key, out amount)) {
                    continue;
                }

                PositionController position = stage[entry.Value];
                var unitModel = new BattleUnitModel(type, entry.Key, amount);
                UnitController unitController = position.SetUnit(unitPrefabType, unitModel, true);

                unitController.ClearOnDestinationReached();
                // Once a unit reaches its spot, it turns to face the first living unit of the
                // other side. The handler reads _defenderUnits when it fires, so it includes the
                // defenders added later by SetupDefender.
                unitController.OnDestinationReached += _ => {
                    if (!unitController.rotating) {
                        UnitController counterpart = _defenderUnits.Values.FirstOrDefault(u => !u.dead);
                        if (counterpart != null) {
                            Vector3 direction = counterpart.transform.position - unitController.transform.position;
                            unitController.SetRotation(Quaternion.LookRotation(direction));
                        }
                    }
                };
                unitController.RotateUiToCamera(battleController.worldCamera);
                // Units not already at their slot are turned toward it and sent running.
                // BattlePlay waits for this movement to end before the first turn.
                if (!unitController.running && !unitController.IsOnTargetPosition()) {
                    unitController.SetRotationToTargetPosition();
                    unitController.RunToCurrentPosition();
                }

                UnitUiController unitUi = unitController.SetDisplayUi(unitUiAttackerPrefab);
                // A decided battle shows full unit info, and one still running shows the small
                // version.
                if (_battle.winner != "none") {
                    unitUi.ShowFullInfo();
                } else {
                    unitUi.ShowSmallInfo();
                }

                unitUi.ShowAmount();
                unitUi.SetData(unitModel);
                unitUi.SetSkin(_battle.battle.attacker.skin);

                // FindIndex returns -1 for a type not in the config. A second such type would make
                // Add throw on the duplicate key.
                var index = Models.con.battleUnits.FindIndex(element => (element.type == entry.Key));
                _attackerUnits.Add(index, unitController);
            }

            // Group patches are set only for user parties; units of other profile types are left
            // without one.
            var user = _battle.attacker as IUserProfile;
            if (user != null) {
                foreach (UnitController unitController in _attackerUnits.Values) {
                    unitController.SetGroupPatch(user.group);
                }
            }
        }

        private void SetupDefender() {
            // Mirrors SetupAttacker, using the defense positions, the defender prefab and the
            // defense unit config. Defender units face the first living attacker when they arrive.
            BattlePartyType type = _isAttacker ? BattlePartyType.OPPONENT : BattlePartyType.OWN;
            BattleController.UnitPrefabType unitPrefabType = BattleController.GetUnitPrefabType(_battle.defender);
            defenderStages.Clear();
            defenderStages.SetData(battleController, type, Models.con.defensePositions);
            PositionController[] stage = defenderStages.Current();
            foreach (KeyValuePair<string, int> entry in _battle.battle.defender.positions) {
                int amount;
                if (!_battle.battle.defender.startUnits.TryGetValue(entry.Key, out amount)) {
                    continue;
                }

                PositionController position = stage[entry.Value];
                var unitModel = new BattleUnitModel(type, entry.Key, amount);
                UnitController unitController = position.SetUnit(unitPrefabType, unitModel, true);

                unitController.ClearOnDestinationReached();
                unitController.OnDestinationReached += _ => {
                    if (!unitController.rotating) {
                        UnitController counterpart = _attackerUnits.Values.FirstOrDefault(u => !u.dead);
                        if (counterpart != null) {
                            Vector3 direction = counterpart.transform.position - unitController.transform.position;
                            unitController.SetRotation(Quaternion.LookRotation(direction));
                        }
                    }
                };
                unitController.RotateUiToCamera(battleController.worldCamera);
                if (!unitController.running && !unitController.IsOnTargetPosition()) {
                    unitController.SetRotationToTargetPosition();
                    unitController.RunToCurrentPosition();
                }

                UnitUiController unitUi = unitController.SetDisplayUi(unitUiDefenderPrefab);
                if (_battle.winner != "none") {
                    unitUi.ShowFullInfo();
                } else {
                    unitUi.ShowSmallInfo();
                }

                unitUi.ShowAmount();
                unitUi.SetData(unitModel);
                unitUi.SetSkin(_battle.battle.defender.skin);

                var index = Models.con.defenseUnits.FindIndex(element => (element.type == entry.Key));
                _defenderUnits.Add(index, unitController);
            }

            var user = _battle.defender as IUserProfile;
            if (user != null) {
                foreach (UnitController unitController in _defenderUnits.Values) {
                    unitController.SetGroupPatch(user.group);
                }
            }
        }

        private void SetupOverlayUi() {
            // Only occupied slots of the current stage are passed. The attacker always goes to
            // ownNamePlate and the defender to opponentNamePlate, whatever the value of
            // _isAttacker.
            List<UnitController> attackerUnitControllers = attackerStages.Current().Where(e => e.unitModel != null)
                .Select(e => e.GetUnit()).ToList();
            List<UnitController> defenderUnitControllers = defenderStages.Current().Where(e => e.unitModel != null)
                .Select(e => e.GetUnit()).ToList();

            ownNamePlate.SetData(_battle.attacker, attackerUnitControllers, true, _battle.battle.attacker.boosters);
            opponentNamePlate.SetData(_battle.defender, defenderUnitControllers, false, _battle.battle.defender.boosters);
        }

        private void SetupBattlePlay() {
            // The first pass groups each turn's raw a and d triples by shooter. The second pass
            // turns them into BattleTurn objects whose shots link unit controllers.
            var battleData = new List<MyTurnStruct>();
            foreach (GetBattleInfo.TurnStruct turn in _battle.battle.turns) {
                var set = new MyTurnStruct();
                foreach (int[] a in turn.a) {
                    set.AddAttacker(a);
                }

                foreach (int[] a in turn.d) {
                    set.AddDefender(a);
                }

                battleData.Add(set);
            }

            foreach (MyTurnStruct turnStruct in battleData) {
                var battleTurn = new BattleTurn();
                foreach (MyAttacker attacker in turnStruct.attackers) {
                    // A unit index missing from _attackerUnits or _defenderUnits throws
                    // KeyNotFoundException, which leaves ShowScreenPlay before playback starts.
                    UnitController shooter = _attackerUnits[attacker.attackerID];
                    var battleRoundAtomicPlays = new List<BattleRoundAtomicPlay>();
                    foreach (MyTarget target in attacker.targets) {
                        UnitController targetUnit = _defenderUnits[target.defenderID];
                        battleRoundAtomicPlays.Add(new BattleRoundAtomicPlay(shooter, targetUnit, target.kills));
                    }

                    battleTurn.AddAttackerPlay(battleRoundAtomicPlays);
                }

                foreach (MyAttacker attacker in turnStruct.defenders) {
                    UnitController shooter = _defenderUnits[attacker.attackerID];
                    var battleRoundAtomicPlays = new List<BattleRoundAtomicPlay>();
                    foreach (MyTarget target in attacker.targets) {
                        // For defender shots, the target index is looked up among the attacker
                        // units.
                        UnitController targetUnit = _attackerUnits[target.defenderID];
                        battleRoundAtomicPlays.Add(new BattleRoundAtomicPlay(shooter, targetUnit, target.kills));
                    }

                    battleTurn.AddDefenderPlay(battleRoundAtomicPlays);
                }

                _battlePlay.AddTurn(battleTurn);
            }
        }

        /// <summary>
        /// With a decided winner and no fullscreen window already open, shows the battle report and
        /// discards its feedback entry; the report's close action hides the battle view. Otherwise
        /// the view is hidden directly.
        /// </summary>
        private void OnFinishBattlePlay() {
            if (_battle.winner != "none" && !scene.ui.UiController.overlay.fullscreenWindow.gameObject.activeSelf) {
                scene.ui.UiController.overlay.battleReport.Init(_battle, _isLiveBattle);
                scene.ui.UiController.overlay.battleReport.SetCloseAction(() => {
                    scene.GameController.instance.GetBattleController().Hide(false);
                });
                scene.ui.UiController.overlay.ShowFullscreen("battleReport");
                scene.ui.UiController.overlay.feedback.DiscardBattleReport(_battle.battleID);
            }
            else {
                scene.GameController.instance.GetBattleController().Hide(false);
            }
        }
        
        /// <summary>
        /// Clears the live flag before hiding, and passes true to Hide, unlike the Hide(false)
        /// calls at the end of playback.
        /// </summary>
        public void OnCloseClick() {
            _isLiveBattle = false;
            battleController.Hide(true);
        }
    }
}
