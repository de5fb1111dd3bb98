/*
 * Keeps the HUD resource texts in step with the town and user models and flashes flyers for
 * changes. While enabled it listens to Town.Changed and User.Changed. Town changes update the
 * energy percentage and each ware's amount, which turns red once it reaches its maximum. User
 * changes update the coin count. When an old value exists, the difference is passed to a flyer
 * that shows the signed amount.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.core;
using drataVio.models;
using drataVio.models.types;

namespace prefabs {
    public class ResourceBar : MonoBehaviour {
        public Text money;
        public Text arms;
        public Text car;
        public Text cig;
        public Text tech;
        public Text energy;
        public Text coins;
        public ResourceFlyer moneyFlyer;
        public ResourceFlyer armsFlyer;
        public ResourceFlyer carFlyer;
        public ResourceFlyer cigFlyer;
        public ResourceFlyer techFlyer;
        public ResourceFlyer coinsFlyer;

        /// <summary>
        /// Flyer text colors: green for gains and red for losses.
        /// </summary>
        public static readonly Color32 _resourceColorGain = new Color32(93, 255, 45, 255);
        public static readonly Color32 _resourceColorLoss = new Color32(255, 0, 0, 255);

        void OnEnable() {
            Town.Changed += OnTownChanged;
            User.Changed += OnUserChanged;
        }

        void OnDisable() {
            Town.Changed -= OnTownChanged;
            User.Changed -= OnUserChanged;
        }

        void OnTownChanged(object sender, ChangedArgs<Town> args) {
            float energyLevel = args.Now.GetEnergyLevel();
            // P0 rounds to a whole percent, so 0.874 shows as 87 percent; the text and color
            // change only when that rounded string changes.
            string energyLevelStr = energyLevel.ToString("P0");
            if (energyLevelStr != this.energy.text) {
                this.energy.text = energyLevelStr;
                // Energy below 90 percent is shown in red.
                if (energyLevel >= 0.9f) {
                    this.energy.color = Color.white;
                } else {
                    this.energy.color = Color.red;
                }
            }

            // Ware texts are rewritten on the first event, which has no Old, or when either the
            // current or the maximum wares differ.
            if (args.Old == null || args.Old.wares != args.Now.wares || args.Old.maxWares != args.Now.maxWares) {
                this.money.text = args.Now.wares.money.ShortNum();
                // A ware at or above its cap is red; for example, money 500 with a maximum of 500
                // is red.
                this.money.color = args.Now.wares.money < args.Now.maxWares.money ? Color.white : Color.red;

                this.arms.text = args.Now.wares.arms.ShortNum();
                this.arms.color = args.Now.wares.arms < args.Now.maxWares.arms ? Color.white : Color.red;

                this.car.text = args.Now.wares.car.ShortNum();
                this.car.color = args.Now.wares.car < args.Now.maxWares.car ? Color.white : Color.red;

                this.cig.text = args.Now.wares.cig.ShortNum();
                this.cig.color = args.Now.wares.cig < args.Now.maxWares.cig ? Color.white : Color.red;

                this.tech.text = args.Now.wares.tech.ShortNum();
                this.tech.color = args.Now.wares.tech < args.Now.maxWares.tech ? Color.white : Color.red;

                // Flyers need a previous value, so the first event only sets the texts.
                if (args.Old != null && args.Now != null)
                    this.AnimateWares(args.Now.wares - args.Old.wares);
            }
        }

        private void OnUserChanged(object sender, ChangedArgs<User> args) {
            // Unchanged coins are skipped, but the first event, which has no Old, always sets the
            // text.
            if (args.Old != null && args.Now.coin == args.Old.coin)
                return;
            
            this.coins.text = args.Now.coin.ToString("N0");
            // animate coins
            if (args.Old != null && args.Now != null)
                this.AnimateCoins(args.Now.coin - args.Old.coin);
        }

        /// <summary>
        /// Only non-positive differences are passed on, and zero is dropped in
        /// AnimateResourceFlyer, so only ware decreases show a flyer. Coins show both directions.
        /// </summary>
        private void AnimateWares(Ware ware) {
            if (ware.money <= 0)
                AnimateResourceFlyer(this.moneyFlyer, ware.money);
            if (ware.cig <= 0)
                AnimateResourceFlyer(this.cigFlyer, ware.cig);
            if (ware.tech <= 0)
                AnimateResourceFlyer(this.techFlyer, ware.tech);
            if (ware.arms <= 0)
                AnimateResourceFlyer(this.armsFlyer, ware.arms);
            if (ware.car <= 0)
                AnimateResourceFlyer(this.carFlyer, ware.car);
        }

        private void AnimateResourceFlyer(ResourceFlyer flyer, int value) {
            if (value == 0)
                return;
            
            // Switching the flyer off and on again re-enables it with new text even if it is
            // already showing; for example, -50 appears in the loss color.
            flyer.SetActive(false);
            var text = flyer.flyerText;
            text.text = value.ShortNum(true);
            text.color = value > 0 ? _resourceColorGain : _resourceColorLoss;
            flyer.SetActive(true);
        }

        private void AnimateCoins(int amount) {
            AnimateResourceFlyer(this.coinsFlyer, amount);
        }

        /// <summary>
        /// For example, "arms" opens window "outpost.arms" on its sell section.
        /// </summary>
        public void OnWareClicked(string type) {
            Window.Show<OutpostPage>("outpost." + type, page => {
                page.SetInitialSection("sell");
            });
        }
    }
}
