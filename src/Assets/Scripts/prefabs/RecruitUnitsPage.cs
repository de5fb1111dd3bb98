/*
 * Lets the player choose how many units of one unit class to recruit, using a slider and a numeric
 * input kept in step. It shows the time and money for that number, the class's unit count against
 * its maximum, and a recruit button. The class comes from the GameObject's tag on the first
 * enable, which also shows a tutorial step. Refresh(num) rebuilds everything, fed by the input,
 * the slider and Town changes. On click, a queued job is completed for coins when nothing can be
 * recruited. Otherwise the entered number is checked, then bought after a coin confirmation or
 * recruited directly.
 */
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.types;
using scene;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;
using Extensions = drataVio.core.Extensions;

namespace prefabs
{
    using UnityEngine;

    public class RecruitUnitsPage : Page
    {
        public InputField inputNum;

        public Slider sliderNum;

        public UpgradeButton2 btnRecruit;

        public UpgradeResource money;

        public UpgradeResource time;

        public Transform unitContainer; // Parent
        public Image skin; // skin for Transforms in unitContainer

        public Material greyscaler; // Allows to make the icon grey

        public Slider unitCount;
        public Text unitCountText;

        private UnityEngine.Color _defaultColor = new Color32(0x01, 0xAD, 0xEF, 0xFF);
        private UnityEngine.Color _warningColor = new Color32(0xC3, 0x5F, 0x5F, 0xFF);

        /// <summary>
        /// Resolved from the tag only while null, so later enables reuse it. GetTitle relies on it,
        /// so it must run after the first OnEnable.
        /// </summary>
        private UnitClass _unitClass;

        public override string GetTitle()
        {
            return this._unitClass.GetTitle();
        }

        private void Awake()
        {
            // Restricts the field to integers with a number pad, so parsing only fails on empty or
            // out-of-range text.
            this.inputNum.contentType = InputField.ContentType.IntegerNumber;
            this.inputNum.keyboardType = TouchScreenKeyboardType.NumberPad;
            this.inputNum.inputType = InputField.InputType.Standard;
            this.inputNum.shouldHideMobileInput = false;
        }

        private void OnEnable()
        {
            scene.GameController.instance.feedback.AddTutorialStep(drataVio.tutorial.Tutorial.BarracksStep())
                .Show();
            if (this._unitClass == null) this._unitClass = UnitClass.FromBuildingType(this.tag);
            this.Refresh();
            ChangeEventSource<Town>.Changed += this.OnTownChanged;
            ChangeEventSource<User>.Changed += this.OnUserChanged;
        }

        private void OnDisable()
        {
            ChangeEventSource<Town>.Changed -= this.OnTownChanged;
            ChangeEventSource<User>.Changed -= this.OnUserChanged;
        }

        private void OnTownChanged(object sender, ChangedArgs<Town> args)
        {
            // Reusing the slider's current value keeps the chosen count across Town changes.
            // Refresh lowers it if fewer units are now recruitable.
            this.OnSliderChanged();
        }

        private void OnUserChanged(object sender, ChangedArgs<User> args)
        {
            // Old is null on the first event, so the skin is set then as well as on every real
            // skin change.
            if (args.Old == null || args.Old.currentSkin != args.Now.currentSkin) this.SetSkin(args.Now.currentSkin);
        }

        public void SetSkin(string skinName)
        {
            this.skin.sprite = Models.con.skinItems[skinName].icon;
        }

        /// <summary>
        /// The default of -1 means "as many as possible". Out-of-range counts are clamped to the
        /// recruitable number: with 5 recruitable, both -1 and 8 become 5.
        /// </summary>
        private void Refresh(int num = -1)
        {
            Constants.Unit firstUnit = this._unitClass.GetFirstUnit();

            // Determine how many units currently are eligible for recruitment or budget to finish
            int recruit = this._unitClass.GetRecruitableUnitCount();
            int jobs = this._unitClass.GetNextUnitCount();

            // Reset if we are exceeding
            if (num < 0 || num > recruit)
                num = recruit;
            
            // A count of 0 is shown as one unit's time and cost. For example, a 30-second duration
            // with num 4 shows 120, and with num 0 shows 30.
            int divider = num > 0 ? num : 1;
            int completionTime = (int) (firstUnit.GetDuration()*divider);

            // Set resources
            Ware costs = firstUnit.costs*divider;
            this.time.SetTime(completionTime);
            this.money.SetValues(costs.money, Models.town.wares.money);

            // This foreach greys out the icons of locked units
            foreach (Transform unitTransform in this.unitContainer)
            {
                // Each child's name must be a key in Models.con.units. Its material is chosen
                // inside the skinned-image callback.
                Constants.Unit unit = Models.con.units[unitTransform.name];
                Constants.SkinItem skinItem = Models.con.skinItems[Models.user.currentSkin];
                unit.GetSkinnedImage(skinItem, delegate(Sprite sprite)
                {
                    Image image = unitTransform.GetComponent<Image>();
                    if (!unit.IsUnlocked())
                    {
                        image.material = this.greyscaler;
                    }
                    else
                    {
                        image.material = null;
                    }
                });
            }
            this.SetSkin(Models.user.currentSkin);

            // Update value
            int unitCount = this._unitClass.GetUnitCount();
            int maxUnitCount = this._unitClass.GetMaxUnitCount();
            this.unitCount.value = unitCount;
            this.unitCount.maxValue = maxUnitCount;
            this.unitCountText.text = unitCount + " | " + maxUnitCount;

            // Handle warning color
            this.unitCount.fillRect.GetComponent<Image>().color = recruit > 0 ?
                this._warningColor : this._defaultColor;

            // Apply texts to buttons
            int buyAndStart = BuyAndStart.GetCoinsForCost(firstUnit.costs*num);
            // With nothing recruitable, the button completes a queued job for coins if there is
            // one, or else reports the limit. Otherwise it shows the coin cost or a plain recruit
            // label.
            if (recruit == 0 && jobs > 0)
            {
                this.btnRecruit.SetLabel(
                    Models.i18n.Get(
                        "units.finish", "num", this._unitClass.GetNext().GetCompletionCoins()
                    )
                );
                this.btnRecruit.SetStyle(UpgradeButton2.Style.COINS);
            }
            else if (recruit == 0)
            {
                this.btnRecruit.SetLabel(Models.i18n.Get("units.limitReached"));
                this.btnRecruit.SetStyle(UpgradeButton2.Style.DEFAULT);
            }
            else
            {
                if (buyAndStart > 0)
                {
                    this.btnRecruit.SetLabel(
                        Models.i18n.Get("units.buyAndStart", "num", buyAndStart)
                    );
                    this.btnRecruit.SetStyle(UpgradeButton2.Style.COINS);
                }
                else
                {
                    this.btnRecruit.SetLabel(Models.i18n.Get("units.recruit"));
                    this.btnRecruit.SetStyle(UpgradeButton2.Style.DEFAULT);
                }
            }
            bool isUnlocked = firstUnit.IsUnlocked();

            this.inputNum.text = num.ToString();
            this.inputNum.interactable = recruit > 0 && isUnlocked;
            // The button stays usable at zero recruitable units only while jobs are queued, so the
            // finish path can still run.
            this.btnRecruit.interactable = isUnlocked && (num > 0 || jobs > 0);
            this.sliderNum.maxValue = recruit;
            this.sliderNum.value = num;
            this.sliderNum.interactable = recruit > 0 && isUnlocked;
        }

        public void OnInputValueChanged()
        {
            int num;
            // Empty or non-numeric text falls back to the slider's value instead of resetting the
            // count.
            if (!int.TryParse(this.inputNum.text, out num))
                num = (int) this.sliderNum.value;
            this.Refresh(num);
        }

        public void OnSliderChanged()
        {
            this.Refresh((int) this.sliderNum.value);
        }

        public void OnRecruitButtonClick()
        {
            int recruit = this._unitClass.GetRecruitableUnitCount();
            if (recruit == 0 && this._unitClass.GetNextUnitCount() > 0)
            {
                int coins = this._unitClass.GetNext().GetCompletionCoins();
                Dialog.ConfirmBuy(
                    coins,
                    new FinishNext(this._unitClass.GetNext().nextID).SetButton(this.btnRecruit)
                );
                return;
            }

            int num;
            // Any count outside 1..recruit is ignored silently. Refresh normally keeps the field
            // inside this range.
            if (!int.TryParse(this.inputNum.text, out num) || num <= 0 || num > recruit)
                return;

            Constants.Unit firstUnit = this._unitClass.GetFirstUnit();
            int buyAndStart = BuyAndStart.GetCoinsForCost(firstUnit.costs * num);
            if (buyAndStart > 0)
            {
                Dialog.ConfirmBuy(
                    buyAndStart,
                    new BuyAndStartUnits(this._unitClass, num).SetButton(this.btnRecruit)
                );
            }
            else
            {
                new RecruitUnits(this._unitClass, num).SetButton(this.btnRecruit).Run();
            }
        }

        public void OnChangeDefenseClicked()
        {
            GameController.instance.GetBattleController().ShowBattleDefense();
            // Shows the battle defense first, then hides the current window.
            Window.Hide(true);
        }
    }
}
