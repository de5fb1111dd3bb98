/*
 * Shows the upgrade screen for the one building whose key is held in `type`. It shows the
 * building's image, its level against the maximum, the first unmet requirement or a locked-outpost
 * hint, the next level's costs, an effect panel chosen by building class, and an upgrade button.
 * Refresh rebuilds all of this from Models.town. Show runs it, and so do Town and All change
 * events while the page is enabled. A click takes one of three routes: pay coins to complete the
 * entry from GetNext, confirm a coin buy-and-start, or run the upgrade at once.
 */
using System.Collections.Generic;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.types;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{

    using UnityEngine;

    public class BuildingUpgradePage : Page
    {
        public Image buildingImage;

        public Text level;

        public Text costsTitle;

        public Text description;

        public UpgradeButton2 btnUpgrade;

        public Sprite moneyIcon;

        // Outpost unlock container
        public GameObject requirementContainer;

        public Text requirementText;

        public GameObject unlockHint;

        // Upgrade requirements container
        public GameObject costsContainer;

        public UpgradeResource money;

        public UpgradeResource time;

        // Additional building information

        public GameObject defaultEffect; // Level infos

        public Image defaultEffectIcon;

        public Text defaultEffectText;

        public GameObject storageEffect; // Used for storages, units and training

        public Image storageEffectIcon;

        public Text storageEffectText;
        
        public Slider storageEffectBar;

        /// <summary>
        /// Key into Models.town.buildings, used by every lookup on this page. While it is null,
        /// both change handlers skip refreshing.
        /// </summary>
        public string type;

        /// <summary>
        /// Cleared on each enable and set after the first Town-triggered refresh. OnAllChanged only
        /// refreshes once this is true.
        /// </summary>
        private bool _init;

        private void OnEnable()
        {
            // Because of this reset, All events after a re-enable do nothing until a Town event
            // has refreshed the page again.
            this._init = false;
            ChangeEventSource<Town>.Changed += this.OnTownChanged;
            ChangeEventSource<All>.Changed += this.OnAllChanged;
        }

        private void OnDisable()
        {
            ChangeEventSource<Town>.Changed -= this.OnTownChanged;
            ChangeEventSource<All>.Changed -= this.OnAllChanged;
        }

        private void OnTownChanged(object sender, ChangedArgs<Town> args)
        {
            if (this.type == null) return;
            this.Refresh();
            this._init = true;
        }

        private void OnAllChanged(object sender, ChangedArgs<All> args)
        {
            // All events are ignored until a Town event has run Refresh since the last enable.
            if (this.type == null || !this._init) return;
            this.Refresh();
        }

        /// <summary>
        /// Refresh may hide or disable the button, so this guard stops a stale click from acting on
        /// a state the page no longer offers.
        /// </summary>
        public void OnUpgradeButtonClick()
        {
            if (!this.btnUpgrade.interactable || !this.btnUpgrade.gameObject.activeSelf)
            {
                return;
            }
            Town.Building building = Models.town.buildings[this.type];
            Town.NextEntry next = building.GetNext();
            // A pending next entry takes priority: the player confirms paying its completion coins
            // instead of starting a new upgrade.
            if (next != null)
            {
                Dialog.ConfirmBuy(
                    next.GetCompletionCoins(),
                    new FinishNext(next.nextID).SetButton(this.btnUpgrade)
                );
            }
            else
            {
                // Coins asked are the buy-and-start coins for the upgrade costs plus the town's
                // job coins. For example, 30 plus 10 asks for 40 coins in a confirm dialog. Only a
                // total of 0 runs UpgradeBuilding directly, with no dialog.
                int coinsForCost = BuyAndStart.GetCoinsForCost(building.upgradeCosts);
                int jobCoins = Models.town.GetJobCoins() + coinsForCost;
                if (jobCoins > 0)
                {
                    Dialog.ConfirmBuy(
                        jobCoins,
                        new BuyAndStartBuilding(this.type).SetButton(this.btnUpgrade)
                    );
                }
                else
                {
                    new UpgradeBuilding(this.type).SetButton(this.btnUpgrade).Run();
                }
            }
        }

        public override void Show(string tag)
        {
            // Refreshing right after the base Show means the page is correct before any change
            // event arrives.
            base.Show(tag);
            this.Refresh();
        }

        public override string GetTitle()
        {
            return Models.town.buildings[this.type].GetName();
        }

        /// <summary>
        /// Rebuilds every widget from the current building, its constants and its pending next
        /// entry. SetAdditionalInfo fills the effect panels, then the requirement area, costs and
        /// button state follow.
        /// </summary>
        private void Refresh()
        {
            Town.Building building = Models.town.buildings[this.type];
            Constants.Building con = building.GetCon();
            Town.NextEntry next = building.GetNext();

            this.buildingImage.sprite = con.image;
            // For example, level 3 with maxLevel 10 gives "<Level>: 3 | 10".
            this.level.text = Models.i18n.Get("buildingUpgrade.level") + ": " + building.level + " | " + con.maxLevel;
            this.SetAdditionalInfo();
            // Hidden by default. Only an outpost-mapped type whose outpost is still locked shows
            // the hint again.
            this.unlockHint.SetActive(false);

            // Outpost-mapped types show the unlock hint instead of the building-requirement check.
            if (AOutpostSection.SHOP_TO_OUTPOST.ContainsKey(this.type))
            {
                this.unlockHint.SetActive(!Models.map.isOutpostUnlocked(AOutpostSection.SHOP_TO_OUTPOST[this.type]));
            }
            else
            {
                string requString = null;
                // Only the first requirement whose building is below its required level is
                // reported, because the loop breaks there. For example, a requirement of level 2
                // on a building at level 1 yields "<name> <Level> 2 <missing>".
                foreach (KeyValuePair<string, int> buildingRequirement in building.buildingRequirements)
                {
                    if (Models.town.buildings[buildingRequirement.Key].level < buildingRequirement.Value)
                    {
                        string buildingName = Models.i18n.Get(string.Format("building.{0}.name", buildingRequirement.Key));
                        string levelString = Models.i18n.Get("level") + " " + buildingRequirement.Value;

                        requString = buildingName + " " + levelString + " " + Models.i18n.Get("missing");
                        break;
                    }
                }

                // Null when no requirement is unmet or the building has none, so the container is
                // hidden.
                if (string.IsNullOrEmpty(requString))
                {
                    this.requirementContainer.SetActive(false);
                }
                else
                {
                    this.requirementText.text = requString;
                    this.requirementContainer.SetActive(true);
                }
            }
           
            // Show costs below max level, hide them at max level
            if (building.level < con.maxLevel)
            {
                // The title names the level being bought: level 3 shows costs for level 4.
                this.costsTitle.text = Models.i18n.Get("costs") + " " + Models.i18n.Get("titleLevel") + " " +
                                       (building.level + 1);
                this.costsContainer.SetActive(true);
                drataVio.core.Extensions.SetActive(this.costsTitle, true);
            }
            else
            {
                this.costsContainer.SetActive(false);
                drataVio.core.Extensions.SetActive(this.costsTitle, false);
            }
            
            this.description.text = building.GetDescription();

            // Show time and money requirements
            this.time.SetTime(building.upgradeDuration);

            // Money values are only rewritten when costs exist; otherwise the widget keeps what it
            // showed before.
            if (building.upgradeCosts != null)
            {
                this.money.SetValues(building.upgradeCosts.money, Models.town.wares.money);
            }

            // The button starts visible and is hidden only when neither an upgrade nor a pending
            // entry is available.
            drataVio.core.Extensions.SetActive(this.btnUpgrade, true);
            // Checked in order: an allowed upgrade shows a plain label when no coins are needed,
            // or a coin label with the total. Otherwise a pending entry shows its completion
            // coins. Otherwise the button is hidden.
            if (Models.town.MayUpgrade(building))
            {
                int coinsForCost = BuyAndStart.GetCoinsForCost(building.upgradeCosts);
                int jobCoins = Models.town.GetJobCoins() + coinsForCost;
                if (jobCoins == 0)
                {
                    this.btnUpgrade.SetLabel(Models.i18n.Get("building.upgrade"));
                    this.btnUpgrade.SetStyle(UpgradeButton2.Style.DEFAULT);
                    
                }
                else
                {
                    this.btnUpgrade.SetLabel(Models.i18n.Get("building.buyAndStart", "num", jobCoins));
                    this.btnUpgrade.SetStyle(UpgradeButton2.Style.COINS);
                }
            }
            else if (next != null)
            {
                this.btnUpgrade.SetLabel(Models.i18n.Get("building.complete", "num", next.GetCompletionCoins()));
                this.btnUpgrade.SetStyle(UpgradeButton2.Style.COINS);
            }
            else if (building.level >= con.maxLevel)
            {
                drataVio.core.Extensions.SetActive(this.btnUpgrade, false);
            }
            else
            {
                drataVio.core.Extensions.SetActive(this.btnUpgrade, false);
            }
        }

        /// <summary>
        /// Starts with the default panel shown and the storage panel hidden, then lets a
        /// class-specific method adjust both. At level 0 both panels stay hidden and nothing else
        /// runs.
        /// </summary>
        private void SetAdditionalInfo()
        {
            Town.Building building = Models.town.buildings[this.type];
            Constants.Building con = building.GetCon();

            this.defaultEffect.SetActive(true);
            this.storageEffect.SetActive(false);

            if (building.level == 0)
            {
                this.defaultEffect.SetActive(false);
                return;
            }

            switch (con.clazz)
            {
                case "production":
                    SetAdditionalProductionInfo(building);
                    break;
                case "storage":
                    SetAdditionalStorageInfo(building);
                    break;
                case "energy":
                    SetAdditionalEnergyInfo(building);
                    break;
                case "barracks":
                    SetAdditionalUnitsInfo(building);
                    break;
                case "training":
                    SetAdditionalTrainingInfo(building);
                    break;
                default:
                    // Classes not listed above fall through to here. An empty class hides the
                    // default panel; any other shows the building's icon and primary-effect text.
                    if (con.clazz == string.Empty)
                    {
                        this.defaultEffect.SetActive(false);
                    }
                    else
                    {
                        this.defaultEffectIcon.sprite = con.iconTransparent;
                        this.defaultEffectText.text = building.GetPrimaryEffect();
                    }
                    break;
            }
        }

        /// <summary>
        /// Production class: the default panel shows primaryEffect with group separators and no
        /// decimals. The storage bar shows this building's wares from Models.wares.buildings, keyed
        /// by con.type.
        /// </summary>
        private void SetAdditionalProductionInfo(Town.Building building)
        {
            Constants.Building con = building.GetCon();

            // Default: Shows Production per hour
            this.defaultEffectIcon.sprite = con.primaryEffectIcon;
            this.defaultEffectText.text = Models.i18n.Get("outpost.resourceData.text", "prod", building.primaryEffect.ToString("N0"));

            // Storage
            this.storageEffect.SetActive(true);
            this.storageEffectIcon.sprite = con.secondaryEffectIcon;

            // Wares Storage
            Wares.BuildingWares buildingWares = Models.wares.buildings[con.type];
            // The maximum is set before the value so the slider does not clamp the value to an
            // older, smaller maximum. For example, 120 wares of 500 shows "120 | 500".
            this.storageEffectBar.maxValue = buildingWares.maxWares;
            this.storageEffectText.text = buildingWares.wares + " | " + this.storageEffectBar.maxValue;
            this.storageEffectBar.value = buildingWares.wares;
        }

        /// <summary>
        /// Formats the trade price of a resource with a per-resource decimal count: "arms" 0, "car"
        /// and "tech" 1, "cig" 2. Any other resource throws ArgumentException.
        /// </summary>
        private static string FormatTradePrice(string resource)
        {
            switch (resource)
            {
                case "arms":
                    return Models.all.tradePrices["arms"].ToString("N0");
                case "car":
                    return Models.all.tradePrices["car"].ToString("N1");
                case "cig":
                    return Models.all.tradePrices["cig"].ToString("N2");
                case "tech":
                    return Models.all.tradePrices["tech"].ToString("N1");
                default:
                    throw new System.ArgumentException("resource = " + resource);
            }
        }

        /// <summary>
        /// Storage class: the storage bar shows the town's stock of con.resource against maxWares.
        /// The default panel stays hidden for "money". Any other resource shows its sell price, so
        /// it must be one FormatTradePrice accepts.
        /// </summary>
        private void SetAdditionalStorageInfo(Town.Building building)
        {
            Constants.Building con = building.GetCon();

            // Default: Shows the selling price of the ware
            this.defaultEffect.SetActive(false);
            this.storageEffect.SetActive(true);
            if (con.resource != "money")
            {
                this.defaultEffect.SetActive(true);
                this.defaultEffectIcon.sprite = this.moneyIcon;
                this.defaultEffectText.text = Models.i18n.Get("outpost.sell.price") + ": " + BuildingUpgradePage.FormatTradePrice(con.resource);
            }

            // Storage
            this.storageEffectIcon.sprite = con.primaryEffectIcon;
            this.storageEffectBar.maxValue = Models.town.maxWares[con.resource];
            this.storageEffectText.text = Models.town.wares[con.resource] + " | " + this.storageEffectBar.maxValue;
            this.storageEffectBar.value = Models.town.wares[con.resource];
        }

        /// <summary>
        /// Barracks class: a "defense" building shows its primary-effect text in the default panel
        /// instead of a bar. Other barracks show the BATTLE unit count against primaryEffect as
        /// capacity.
        /// </summary>
        private void SetAdditionalUnitsInfo(Town.Building building)
        {
            Constants.Building con = building.GetCon();

            // Default: Shows sum of units
            this.defaultEffect.SetActive(false);
            this.storageEffect.SetActive(true);

            // Storage
            if (building.type == "defense")
            {
                this.defaultEffect.SetActive(true);
                this.storageEffect.SetActive(false);
                this.defaultEffectIcon.sprite = con.iconTransparent;
                this.defaultEffectText.text = building.GetPrimaryEffect();
            }
            else
            {
                this.storageEffectIcon.sprite = con.iconTransparent;
                this.storageEffectBar.maxValue = building.primaryEffect;
                this.storageEffectText.text = UnitClass.BATTLE.GetUnitCount() + " | " + this.storageEffectBar.maxValue;
                this.storageEffectBar.value = UnitClass.BATTLE.GetUnitCount();
            }
        }

        /// <summary>
        /// Energy class: the bar runs from 0 to 1, and the text uses the "P0" percent format, so
        /// 0.75 reads as 75 percent.
        /// </summary>
        private void SetAdditionalEnergyInfo(Town.Building building)
        {
            Constants.Building con = building.GetCon();

            // Default: Shows the energy level
            this.defaultEffect.SetActive(false);
            this.storageEffect.SetActive(true);

            // Storage
            this.storageEffectIcon.sprite = con.iconTransparent;
            this.storageEffectBar.maxValue = 1f;
            float energyLevel = Models.town.GetEnergyLevel();
            this.storageEffectText.text = energyLevel.ToString("P0");
            this.storageEffectBar.value = energyLevel;
        }

        /// <summary>
        /// Training class: the default panel, left active by SetAdditionalInfo, shows total points.
        /// The bar shows points spent against primaryEffect as the maximum.
        /// </summary>
        private void SetAdditionalTrainingInfo(Town.Building building)
        {
            Constants.Building con = building.GetCon();

            this.defaultEffectIcon.sprite = con.iconTransparent;
            this.defaultEffectText.text = Models.i18n.Get("training.points.total", "num", building.primaryEffect);

            this.storageEffect.SetActive(true);
            this.storageEffectIcon.sprite = con.iconTransparent;

            // Training Points
            this.storageEffectBar.maxValue = building.primaryEffect;
            this.storageEffectText.text = Models.town.trainingPointsSpent + " | " + this.storageEffectBar.maxValue;
            this.storageEffectBar.value = Models.town.trainingPointsSpent;
        }

        /// <summary>
        /// Opens the window "outpost.&lt;id&gt;" for outpost-mapped types. For any other type
        /// nothing happens.
        /// </summary>
        public void OnUnlockHintClick()
        {
            if (AOutpostSection.SHOP_TO_OUTPOST.ContainsKey(this.type))
            {
                Window.Show("outpost." + AOutpostSection.SHOP_TO_OUTPOST[this.type]);
            }
        }
    }
}
