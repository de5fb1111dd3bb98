/*
 * Switches the group fullscreen window between its search, create and own-group pages by toggling
 * which page objects are active. On enable it shows the search page if the player has no group or
 * a group result is already open; otherwise it shows the own-group page. ShowMyGroup first resets
 * the group war and member editor subpages. When asked, it then opens the group war page and
 * clears the gotoGroupWarsPage request.
 */
using drataVio.core;
using UnityEngine;

namespace prefabs
{
    public class GroupPagesController : FullscreenWindow
    {
        public SearchPage searchPage;
        public CreatePage createPage;
        public MyGroupPage myGroupPage;

        // If we should switch to group wars page when my group page is show.
        public bool gotoGroupWarsPage;

        void OnEnable()
        {
            // If a search result is still active, the window reopens on the search page, and that
            // result stays shown because ShowSearch leaves it alone.
            if (!drataVio.models.Models.user.hasGroup || searchPage.result.gameObject.activeSelf)
            {
                ShowSearch();
            } else
            {
                ShowMyGroup(gotoGroupWarsPage);
            }
        }

        public void ShowMyGroup(bool showGroupWarsPage = false)
        {
            searchPage.SetActive(false);
            createPage.SetActive(false);
            myGroupPage.HideGroupWarsPage();
            myGroupPage.HideMemberEditor();
            myGroupPage.SetActive(true);

            if (showGroupWarsPage)
            {
                myGroupPage.ShowGroupWarsPage();
                gotoGroupWarsPage = false;
            }
        }

        public void ShowSearch()
        {
            myGroupPage.SetActive(false);
            createPage.SetActive(false);
            searchPage.SetActive(true);
        }

        public void ShowCreate()
        {
            // Only the own-group page is hidden here, not the search page. A player who may not
            // create a group gets a dialog instead.
            if (drataVio.models.Models.user.CanCreateGroup())
            {
                myGroupPage.SetActive(false);
                createPage.SetActive(true);
            }
            else
            {
                Dialog.Show(drataVio.models.Models.i18n.Get("group.create.noChurchTitle"), drataVio.models.Models.i18n.Get("group.create.noChurchMessage"));
            }
        }

        public void HideCreate()
        {
            createPage.SetActive(false);
        }

        public void Close()
        {
            scene.ui.UiController.overlay.HideFullscreen();
        }

        public void ShowGroup(drataVio.models.profiles.IGroupProfileable group)
        {
            searchPage.ShowGroup(group);
        }
    }
}
