/*
 * Player search tab. Each enable empties the input and results and shows the no-data hint.
 * StartSearch clears the results, shows the loading hint and runs SearchUsers. The callback fills
 * the scroller, jumps to the first entry, hides the loading hint, and shows the no-data hint only
 * for an empty result.
 */
using System.Collections.Generic;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.profiles;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class PlayerSearchPage : TabPage
    {
        public InputField searchTerm;
        public PlayerSearchScroller playerSearchScroller;
        public GameObject loadingHint;
        public GameObject noData;

        public override string GetTitle()
        {
            return Models.i18n.Get("playerSearch");
        }

        private void OnEnable()
        {
            searchTerm.text = string.Empty;
            ClearResults();
            loadingHint.SetActive(false);
            noData.SetActive(true);
        }

        public void StartSearch()
        {
            ClearResults();
            loadingHint.SetActive(true);
            // searchTerm.text is read once, when the request is built, so edits made while it runs
            // do not change this search.
            new SearchUsers(searchTerm.text).Run(result =>
            {
                playerSearchScroller.SetData(result.users);
                playerSearchScroller.ToFirst();
                loadingHint.SetActive(false);
                noData.SetActive(result.users.Count == 0);
            });
        }

        private void ClearResults()
        {
            // Results are cleared by handing the scroller a new empty list.
            playerSearchScroller.SetData(new List<UserProfileable>());
        }
    }
}
