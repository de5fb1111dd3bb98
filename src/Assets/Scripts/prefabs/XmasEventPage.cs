/*
 * Shows the user's event stars against the number needed and enables the claim button once that
 * number is reached. Init redraws from the data it is given and runs on every User change. The
 * claim click runs ClaimXmasReward bound to the button.
 */
using drataVio.models;
using drataVio.core.actions;
using UnityEngine.UI;

namespace prefabs {

    public class XmasEventPage : Page {

        public Text description;
        public Slider progress;
        public Text progressText;
        public Button claimReward;

        public override string GetTitle() {
            return Models.i18n.Get("xmasEvent.pageTitle");
        }

        private void OnEnable() {
            ChangeEventSource<User>.Changed += this.OnUserChanged;
        }

        private void OnDisable() {
            ChangeEventSource<User>.Changed -= this.OnUserChanged;
        }

        private void OnUserChanged(object sender, ChangedArgs<User> args) {
            this.Init(args.Now.xmasEvent);
        }

        /// <summary>
        /// Null data returns early and leaves the previous display unchanged. For example, 7 of 10
        /// stars shows "7 / 10" with the button disabled; 10 or more enables it.
        /// </summary>
        public void Init(User.XmasEvent xmasData) {
            if (xmasData == null) {
                return;
            }

            progress.maxValue = xmasData.starsNeeded;
            progress.value = xmasData.stars;
            progressText.text = $"{xmasData.stars} / {xmasData.starsNeeded}";

            // The needed count is localized through the plural-stars key and coloured, then
            // inserted into the description as "stars".
            description.text = Models.i18n.Get("xmasEvent.description", "stars", Models.i18n.Get("xmasEvent.stars.number.pl", "num", xmasData.starsNeeded).Color("#01ADEF"));
            claimReward.interactable = xmasData.stars >= xmasData.starsNeeded;
        }

        public void OnClaimRewardClick() {
            new ClaimXmasReward().SetButton(this.claimReward).Run();
        }
    }
}
