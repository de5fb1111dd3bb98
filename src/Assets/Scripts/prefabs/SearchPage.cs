/*
 * Group search page. It shows either the my-group or the create-group button depending on
 * membership, runs group searches and switches between loading, empty and result views. Search
 * reads the input, hides the list and the empty hint, and shows loading. When the result arrives,
 * it records the term, fills the scroller, scrolls to the top if there are hits and swaps the
 * hints. _resultsSearchTerm remembers which term the shown list belongs to, so enabling the page
 * and ResetSearch can skip a search that would repeat it.
 */
using drataVio.core;
using drataVio.core.actions;
using drataVio.models.profiles;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class SearchPage : FullscreenWindow
    {
        public Button myGroup;
        public Button createGroup;
        public SearchResultGroup result;
        public GroupListScroller groupListScroller;
        public GameObject loadingHint;
        public GameObject noDataHint;
        public InputField _searchTerm;
        public Text _captionSearch;

        /// <summary>
        /// Stays null until the first search returns, which forces a search on the first enable.
        /// </summary>
        string _resultsSearchTerm = null;

        protected void Awake()
        {
            _searchTerm.keyboardType = TouchScreenKeyboardType.Default;
            _searchTerm.inputType = InputField.InputType.AutoCorrect;
            _searchTerm.shouldHideMobileInput = false;
        }

        void OnEnable()
        {
            myGroup.SetActive(drataVio.models.Models.user.hasGroup);
            createGroup.SetActive(!drataVio.models.Models.user.hasGroup);

            // If the field no longer matches the listed results, the field is cleared and an
            // empty-term search runs; typing "abc" without searching and then reopening the page
            // resets to the empty term.
            if (_resultsSearchTerm == null ||
                _resultsSearchTerm != _searchTerm.text)
            {
                _searchTerm.text = string.Empty;
                Search();
            }
        }

        public void Search()
        {
            string searchTerm = _searchTerm.text;

            groupListScroller.SetActive(false);
            noDataHint.SetActive(false);
            loadingHint.SetActive(true);

            new SearchGroup(searchTerm).Run(result =>
            {
                _resultsSearchTerm = searchTerm;
                groupListScroller.SetData(result.groups);
                if (result.groups.Count > 0)
                {
                    groupListScroller.ToFirst();
                }
                
                groupListScroller.SetActive(result.groups.Count > 0);
                noDataHint.SetActive(result.groups.Count == 0);
                loadingHint.SetActive(false);
            });
        }
        
        public void ResetSearch()
        {
            // Nothing happens if the current results already belong to the empty term.
            if (_resultsSearchTerm == string.Empty)
                return;
            _searchTerm.text = string.Empty;
            Search();
        }

        public void ShowGroup(IGroupProfileable group)
        {
            result.DisplayGroup(group);
        }

        public void HideResult()
        {
            result.SetActive(false);
        }
    }
}
