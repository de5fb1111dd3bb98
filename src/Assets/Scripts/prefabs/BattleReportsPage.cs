/*
 * Battle reports tab. Every enable hides the scroller, shows a loading hint and runs GetBattles.
 * The callback stores the battles in the scroller, restarts it only when there is at least one,
 * and then reveals it. The page also supplies state sprites to BattleEntry rows by index and
 * starts battle playback for a clicked entry.
 */
using System;
using System.Collections.Generic;
using battle;
using drataVio.core.actions;
using drataVio.models;
using scene;
using UnityEngine;

namespace prefabs
{
    public class BattleReportsPage : TabPage
    {
        public GameObject battleEntryPrefab;
        public BattleReportScroller reportScroller;
        public GameObject loadingHint;
        public Sprite[] stateSprites;

        public override string GetTitle()
        {
            return Models.i18n.Get("battleReports");
        }

        private void OnEnable()
        {
            reportScroller.gameObject.SetActive(false);
            loadingHint.SetActive(true);
            // Reports are fetched anew on every enable; nothing is kept between visits.
            new GetBattles().Run(result =>
            {
                FillList(result.battles);

                loadingHint.SetActive(false);
                reportScroller.gameObject.SetActive(true);
            });
        }

        private void FillList(List<GetBattles.BattleEntry> battles)
        {
            reportScroller.SetData(battles);
            // With no battles the scroller is not restarted, but SetData has already set its row
            // count to zero.
            if (battles.Count > 0)
            {
                reportScroller.Refresh();
            }
        }

        public Sprite GetStateSprite(int index)
        {
            // Any index outside stateSprites throws with the index in the message; this includes
            // the -1 that BattleEntry passes when no state matches.
            if (index < 0 || index >= stateSprites.Length)
            {
                throw new InvalidOperationException("sprite index = " + index);
            }
            return stateSprites[index];
        }

        public List<GetBattles.BattleEntry> GetData()
        {
            return reportScroller.GetData();
        }

        public void OnBattleClicked(BattleEntry battleEntry)
        {
            // OPEN_REPORTS is always set, and RETURN_TO_MAP is added only while the map is active.
            // The callback passed to playback closes this page.
            var flag = BattleReturnFlag.OPEN_REPORTS | (GameController.instance.map.gameObject.activeSelf ? BattleReturnFlag.RETURN_TO_MAP : BattleReturnFlag.None);
            GameController.instance.GetBattleController().ShowBattlePlay(
                battleEntry.battleID, 
                flag,
                () => 
                {
                    Close();
                },
                true
            );
        }
    }
}
