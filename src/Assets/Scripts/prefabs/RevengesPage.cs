/*
 * Revenge tab. Every enable hides the scroller, shows the loading hint and requests the possible
 * revenges. The callback loads them into the scroller, restarts and shows it only when the result
 * is not empty, and otherwise shows the no-data hint.
 */
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using scene;
using UnityEngine;

namespace prefabs
{
    public class RevengesPage : TabPage
    {
        public BattleReportsPage brp;
        public GameObject scrollArea;
        public GameObject battleEntryPrefab;
        public RevengeScroller revengeScroller;
        public GameObject loadingHint;
        public GameObject noDataHint;

        public override string GetTitle()
        {
            return Models.i18n.Get("battleReports.revenge");
        }

        private void OnEnable()
        {
            revengeScroller.SetActive(false);
            loadingHint.SetActive(true);
            new GetPossibleRevenges()
            .Run(result =>
            {
                revengeScroller.SetData(result.battles);
                // With an empty result, the scroller stays hidden as set at the start of OnEnable,
                // and only its row count is reset.
                if (result.battles.Count > 0)
                {
                    revengeScroller.Refresh();
                    revengeScroller.SetActive(true);
                }

                loadingHint.SetActive(false);
                noDataHint.SetActive(result.battles.Count == 0);
            });
        }
    }
}
