/*
 * Page for choosing how many of one booster to buy. A slider and an integer input stay in sync,
 * and a coin label shows price times count. SetData must run before anything else, because
 * GetTitle, UpdateCoins and OnSubmit read the stored booster and controller.
 */
using drataVio.models;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class BattleBoosterPage : Page
    {
        public Text description;
        public Image boosterIcon;
        public Text coinAmount;
        public InputField input;
        public Slider slider;
        public Button btnSubmit;

        private BoosterController _controller;
        private Constants.BoosterItem _booster;

        private void Awake()
        {
            // Integer-only content with a numeric keypad, and the mobile input field stays
            // visible.
            input.contentType = InputField.ContentType.IntegerNumber;
            input.keyboardType = TouchScreenKeyboardType.NumberPad;
            input.inputType = InputField.InputType.Standard;
            input.shouldHideMobileInput = false;
        }

        public void SetData(BoosterController controller, Constants.BoosterItem booster)
        {
            _controller = controller;
            _booster = booster;
            description.text = _booster.description;
            boosterIcon.sprite = booster.icon;
            // Starts at a count of one. OnSliderChange is called explicitly so that the input text
            // and coin label match that count.
            slider.value = 1;
            OnSliderChange();
        }

        public override string GetTitle()
        {
            return _booster.title;
        }

        public void OnInputChange()
        {
            float value;
            // Empty or unparsable text leaves the slider as it is. Unity's Slider clamps any
            // parsed value to its range.
            if (!string.IsNullOrEmpty(input.text) && float.TryParse(input.text, out value))
            {
                slider.value = value;
                UpdateCoins();
            }
        }

        public void OnSliderChange()
        {
            input.text = slider.value.ToString();
            UpdateCoins();
        }

        private void UpdateCoins()
        {
            // The slider value is truncated to an int before multiplying. E.g. coin 50 and slider
            // 3.0 show "150".
            coinAmount.text = (_booster.coin * (int)slider.value).ToString();
        }

        public void OnSubmit()
        {
            _controller.OnBoosterPageSubmit(btnSubmit, _booster, (int)slider.value);
        }
    }
}
