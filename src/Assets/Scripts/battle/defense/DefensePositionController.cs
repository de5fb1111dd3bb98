/*
 * Extends a battle position with a bonus plate showing the spot's effect, such as +15% for an
 * effect value of 15. The plate shows while the spot is empty and hides while a unit stands on it.
 * It turns to match the camera once the camera reports ready, and clicks open the defense
 * controller's unit page.
 */
using static drataVio.models.Constants;
using drataVio.town;
using UnityEngine;
using UnityEngine.UI;

namespace battle.defense {
    public class DefensePositionController : PositionController {
        public GameObject bonusPlate;
        public Text bonusText;
        private BattleDefenseController _controller;

        /// <summary>
        /// The base SetData runs first, and _controller must be set before OnClick can forward
        /// clicks.
        /// </summary>
        public void SetData(BattleDefenseController controller, BattlePartyType type, UnitPosition position) {
            SetData(controller.battleController, type, position);
            _controller = controller;

            bonusPlate.SetActive( true);
            bonusText.text = "+" + position.effectValue + "%";

            controller.battleController.townController.cameraController.OnCameraReady += delegate(CameraController camera) {
                bonusPlate.transform.rotation = camera.transform.rotation;
            };
        }

        public override UnitController SetUnit(BattleController.UnitPrefabType type, BattleUnitModel unitModel, bool runToPosition = false) {
            var unitController = base.SetUnit(type, unitModel, runToPosition);
            bonusPlate.SetActive(false);
            return unitController;
        }

        public override void RemoveUnit() {
            base.RemoveUnit();
            bonusPlate.SetActive(true);
        }

        public void OnClick() {
            _controller.OpenBattleDefenceUnitPage(this);
        }
    }
}
