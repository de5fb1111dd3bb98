/*
 * Shows the own group's war record and the list of its past wars. On each Group.Changed it writes
 * the group name and the win and loss stats, then shows a loading hint while the war list is
 * requested. The result either shows a no-data hint or is handed to the list scroller, which
 * restarts from the top.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.profiles;

namespace prefabs
{
    public class GroupWarsPage : MonoBehaviour
    {
        public GroupWarListScroller listScroller;
        public GameObject loadingHint;
        public GameObject noDataHint;
        
        public Text groupName;
        
        public Text gwTotal;
        public Text gwWon;
        public Text gwLost;

        public Text gwRatioText;
        public Image gwRatio;

        
        private void OnEnable()
        {
            // Refresh runs only on Group.Changed, and only while this page is enabled.
            Group.Changed += OnGroupChanged;
        }

        private void OnDisable()
        {
            Group.Changed -= OnGroupChanged;
        }

        private void OnGroupChanged(object sender, ChangedArgs<Group> args)
        {
            Refresh();
        }
        
        private void Refresh()
        {
            this.groupName.text = GroupHelpers.GroupText(Models.group);
            
            // The list is hidden and the loading hint shown until the request returns.
            this.listScroller.gameObject.SetActive(false);
            this.loadingHint.SetActive(true);
            this.noDataHint.SetActive(false);
            
            this.PrepareGroupWarStats();

            new GetGroupWars().Run(result =>
            {
                if (result.groupWars.Count == 0)
                {
                    this.loadingHint.SetActive(false);
                    this.noDataHint.SetActive(true);
                    this.listScroller.gameObject.SetActive(false);
                }
                else
                {
                    // Data is set before ToFirst so that the restarted scroller sizes itself and
                    // binds rows from the new list.
                    this.listScroller.SetData(result.groupWars);
                    this.listScroller.ToFirst();
                    this.loadingHint.SetActive(false);
                    this.listScroller.gameObject.SetActive(true);
                }
            });
        }

        private void PrepareGroupWarStats()
        {
            // Floats keep the ratio from becoming integer division.
            var total = (float) Models.group.groupWarsTotal;
            var won = (float) Models.group.groupWarsWon;
            var lost = total - won;

            // A group with no wars gets ratio 0 instead of dividing by zero; 7 won of 10 gives 3
            // lost and 0.7.
            var ratio = total > 0 ? won / total : 0f;
            
            this.gwTotal.text = total.ToString("N0");
            this.gwWon.text = won.ToString("N0");
            this.gwLost.text = lost.ToString("N0");

            // "P0" shows the ratio as a whole percentage (0.7 becomes 70%), and the same value
            // fills the ratio image.
            this.gwRatioText.text = ratio.ToString("P0");
            this.gwRatio.fillAmount = ratio;
        }
    }
}
