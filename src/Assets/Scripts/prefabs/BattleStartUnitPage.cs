/*
 * Page for assigning units to one start position before a battle. The player picks an unlocked
 * unit type with selector buttons and a count with a slider and an integer input kept in sync.
 * SetData must be called first; it sets the slider range from the units already at this position
 * plus maxSettableUnits, and it preselects a unit. OnSubmit hands the position, the selected type
 * and the count to the BattleStartController, then closes the page.
 */
using battle.start;
using drataVio.models;
using scene;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class BattleStartUnitPage : Page
    {
        public UnitSelector[] buttons;
        public Text positionEffectValue;
        public Text positionEffectInfo;
        public Image unitImage;
        public Slider slider;
        public InputField input;
        public DamageMatrix damageMatrix;

        private BattleStartController _controller;
        private StartPositionController _position;
        private Constants.Unit _selectedUnit;

        private void Awake()
        {
            // Integer-only content with a numeric keypad, and the mobile input field stays
            // visible.
            input.contentType = InputField.ContentType.IntegerNumber;
            input.keyboardType = TouchScreenKeyboardType.NumberPad;
            input.inputType = InputField.InputType.Standard;
            input.shouldHideMobileInput = false;
        }

        public void SetData(BattleStartController controller, StartPositionController position, int maxSettableUnits)
        {
            _controller = controller;
            _position = position;
            // effectValue is shown as a percentage bonus, e.g. 15 gives "+15%".
            positionEffectValue.text = "+" + _position.con.effectValue + "%";
            positionEffectInfo.text = Models.i18n.Get("coverInfo", "num", _position.con.effectValue);
            // Units already placed here count towards the maximum. E.g. with 20 placed and 30
            // settable, the range is 0 to 50 and the slider starts at 20.
            int posAmount = position.unitModel != null ? position.unitModel.amount : 0;
            // An occupied position may be reduced to 0. An empty one needs at least 1 and starts
            // at its maximum.
            slider.minValue = posAmount > 0 ? 0 : 1;
            slider.maxValue = posAmount + maxSettableUnits;
            slider.value = posAmount > 0 ? posAmount : slider.maxValue;
            input.text = slider.value.ToString();
            // For an empty position, the first button whose type is unassigned and unlocked is
            // preselected. If none qualifies, ChangeUnit is never called and _selectedUnit keeps
            // whatever value it already held.
            if (position.unitModel == null)
            {
                foreach (UnitSelector button in buttons)
                {
                    // Each selector's name is also its unit type key into Models.con.units.
                    if (controller.IsTypeAssigned(button.name))
                    {
                        continue;
                    }
                    if (!Models.con.units[button.name].IsUnlocked())
                    {
                        continue;
                    }
                    ChangeUnit(button.name);
                    break;
                }
            }
            else
            {
                ChangeUnit(position.unitModel.type);
            }
        }

        public override string GetTitle()
        {
            // Positions are shown one-based, so position 0 is titled 1.
            return string.Format("{0}: {1}", Models.i18n.Get("battlePosition"), _position.con.position + 1);
        }

        public void OnUnitButton(string unitType)
        {
            // Choosing a type that is already assigned is ignored, unless it is the type already
            // placed on this position.
            if (_position.unitModel == null || _position.unitModel.type != unitType)
            {
                if (_controller.IsTypeAssigned(unitType))
                {
                    return;
                }
            }
            ChangeUnit(unitType);
        }

        private void ChangeUnit(string unitType)
        {
            Constants.Unit unit = Models.con.units[unitType];
            // A locked unit is ignored, and the previous selection and button states stay as they
            // were.
            if (!unit.IsUnlocked())
            {
                return;
            }
            _selectedUnit = unit;
            var skin = Models.con.skinItems[Models.user.currentSkin];
            // The image is set inside a callback, so it may update after this method returns.
            _selectedUnit.GetSkinnedImage(skin, sprite => unitImage.sprite = sprite);

            foreach (UnitSelector button in buttons)
            {
                if (button.name == unitType)
                {
                    button.Select();
                } else
                {
                    button.Unselect();
                }
                // After each select or unselect step, the button of any locked unit is disabled,
                // on every change.
                if (!Models.con.units[button.name].IsUnlocked())
                {
                    button.Disable();
                }
            }
            damageMatrix.ShowWith(_selectedUnit);
        }

        public void OnInputChange()
        {
            float value;
            // Empty or unparsable input is ignored, and Unity's Slider clamps any parsed value to
            // its range.
            if (!string.IsNullOrEmpty(input.text) && float.TryParse(input.text, out value))
            {
                slider.value = value;
            }
        }

        public void OnSliderChange()
        {
            input.text = slider.value.ToString();
        }

        public void OnSubmit()
        {
            // The slider value is truncated to an int count, and the page closes right after
            // handing it to the controller.
            _controller.OnUnitPageSubmit(_position, _selectedUnit.type, (int) slider.value);
            Close();
        }
    }
}
