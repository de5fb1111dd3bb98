/*
 * Lets the player assign a unit type and an amount to one defense position. SetData takes the
 * controller, the position and the number of free units. From these it sets the slider range and
 * picks a starting unit: the position's current type, or else the first unassigned unlocked
 * button. Each button's GameObject name serves as its unit type key. The slider and the input
 * field mirror each other, and submitting sends the position, type and amount to the controller
 * before the window closes. DamageMatrix colours icons by the selected unit's power ratio against
 * each unit of the opposing class.
 */
using System;
using System.Collections.Generic;
using battle.defense;
using JetBrains.Annotations;
using drataVio.models;
using scene;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace prefabs
{
    /// <summary>
    /// Recolours one unit button. Disable only lowers the icon's alpha and leaves the background as
    /// it is.
    /// </summary>
    public class UnitSelector : MonoBehaviour
    {
        public Color iconInactiveColor;
        public Color iconActiveColor;

        public Color backgroundInactiveColor;
        public Color backgroundActiveColor;

        public Image background;
        public Image icon;

        public void Select()
        {
            background.color = backgroundActiveColor;
            icon.color = iconActiveColor;
        }

        public void Unselect()
        {
            background.color = backgroundInactiveColor;
            icon.color = iconInactiveColor;
        }

        public void Disable()
        {
            // Image.color returns a struct copy, so the alpha is changed on a local and then
            // assigned back.
            var temp = icon.color;
            temp.a = 0.2f;
            icon.color = temp;
        }
    }

    public class BattleDefenseUnitPage : Page
    {
        public UnitSelector[] buttons;
        public Text positionEffectValue;
        public Text positionEffectInfo;
        public Image unitImage;

        public Slider slider;
        public InputField input;

        public DamageMatrix damageMatrix;
        private BattleDefenseController _controller;

        private DefensePositionController _position;
        private drataVio.models.Constants.Unit _selectedUnit;

        private void Awake()
        {
            // Sets up the field for integer entry with a number pad and keeps the mobile input
            // line visible.
            input.contentType = InputField.ContentType.IntegerNumber;
            input.keyboardType = TouchScreenKeyboardType.NumberPad;
            input.inputType = InputField.InputType.Standard;
            input.shouldHideMobileInput = false;
        }

        public void SetData(BattleDefenseController controller, DefensePositionController position, int maxUnits)
        {
            _controller = controller;
            _position = position;

            positionEffectValue.text = "+" + _position.con.effectValue + "%";
            positionEffectInfo.text =
                Models.i18n.Get("coverInfo", "num", _position.con.effectValue);

            var posSize = position.unitModel?.amount ?? 0;

            // With 5 units already placed and maxUnits 10, the range is 0 to 15 and the value is
            // 5. With an empty position, the range is 1 to 10 and the value is 1.
            slider.minValue = posSize > 0 ? 0 : 1;
            slider.maxValue = posSize + maxUnits;
            slider.value = posSize > 0 ? posSize : slider.minValue;
            input.text = slider.value.ToString();

            if (position.unitModel == null)
            {
                // Picks the first button, in array order, whose type is unlocked and not assigned
                // elsewhere. If there is none, no unit is selected here.
                foreach (var button in buttons)
                {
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
            // The position index is zero-based, so it is shown plus one.
            return $"{Models.i18n.Get("battlePosition")}: {_position.con.position + 1}";
        }


        public void OnUnitButton(string unitType)
        {
            // Switching to a type other than the position's own is refused while the controller
            // reports that type as assigned. Reselecting the position's own type is always
            // allowed.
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
            var unit = Models.con.units[unitType];
            // A locked unit leaves the current selection unchanged.
            if (!unit.IsUnlocked())
            {
                return;
            }

            _selectedUnit = unit;
            var skin = Models.con.skinItems[Models.user.currentSkin];
            // The sprite is loaded for the user's current skin and assigned when the callback
            // runs.
            _selectedUnit.GetSkinnedImage(skin, sprite => { unitImage.sprite = sprite; });

            foreach (var t in buttons)
            {
                if (t.name == unitType)
                {
                    t.Select();
                }
                else
                {
                    t.Unselect();
                }

                // Unselect resets the icon colour, so locked buttons get their dimming reapplied
                // on every change.
                if (!Models.con.units[t.name].IsUnlocked())
                {
                    t.Disable();
                }
            }

            damageMatrix.ShowWith(_selectedUnit);
        }

        public void OnInputChange()
        {
            // Empty or unparsable text leaves the slider as it is. Unity's Slider clamps the
            // parsed value to its range.
            if (!string.IsNullOrEmpty(input.text) && float.TryParse(input.text, out var v))
            {
                slider.value = v;
            }
        }

        public void OnSliderChange()
        {
            input.text = slider.value.ToString();
        }

        public void OnSubmit()
        {
            // The slider value is truncated to an int.
            _controller.OnUnitPageSubmit(_position, _selectedUnit.type, (int)slider.value);
            Close();
        }
    }

    public class DamageMatrix : MonoBehaviour
    {
        public DamageMatrixIcon[] icons;

        /// <summary>
        /// Battle units are compared against defense units, and any other clazz against battle
        /// units.
        /// </summary>
        public void ShowWith(drataVio.models.Constants.Unit unit)
        {
            var map = new Dictionary<string, float>();
            var list = unit.clazz == "battle"
                ? Models.con.defenseUnits
                : Models.con.battleUnits;

            // Both bounds start at 1, so ratioMin is at most 1 and ratioMax at least 1, which
            // keeps SetRatio's interpolation factors between 0 and 1.
            var ratioMin = 1f;
            var ratioMax = 1f;

            foreach (var otherUnit in list)
            {
                var ownPower = unit.power[otherUnit.type];
                var otherPower = otherUnit.power[unit.type];
                // Own power against the other unit divided by its power against this unit, so 30
                // against 20 gives 1.5.
                var ratio = (float)ownPower / otherPower;

                map.Add(otherUnit.type, ratio);
                if (ratio < ratioMin)
                {
                    ratioMin = ratio;
                }

                if (ratio > ratioMax)
                {
                    ratioMax = ratio;
                }
            }

            foreach (var icon in icons)
            {
                // For a battle unit, the icons carry battle types, which are mapped through
                // battleUnit2defenseUnit to the defense keys used in map.
                var key = unit.clazz == "battle"
                    ? Models.con.battleUnit2defenseUnit[icon.unitType]
                    : icon.unitType;
                icon.SetRatio(map[key], ratioMin, ratioMax);
            }
        }
    }

    public class DamageMatrixIcon : MonoBehaviour
    {
        public string unitType;
        public Image unitIcon;
        public Text ratioText;

        public void SetRatio(float ratio, float min, float max)
        {
            // Below 1, the colour runs from red at min to yellow at 1. A ratio of 0.4 with min 0.4
            // shows red and the text "1 : 2.5".
            if (ratio < 1)
            {
                unitIcon.color = Color.Lerp(Color.red, Color.yellow, (ratio - min) / (1 - min));
                ratioText.text = $"1 : {Math.Round(1 / ratio, 1)}";
            }
            else if (ratio > 1)
            {
                // Above 1, the colour runs from yellow to green at max. A ratio of 1.5 with max 2
                // sits halfway and shows "1.5 : 1".
                unitIcon.color = Color.Lerp(Color.yellow, Color.green, (ratio - 1) / (max - 1));
                ratioText.text = $"{Math.Round(ratio, 1)} : 1";
            }
            else
            {
                unitIcon.color = Color.white;
                ratioText.text = "1 : 1";
            }
        }
    }
}
