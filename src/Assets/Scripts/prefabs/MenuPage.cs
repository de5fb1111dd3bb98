/*
 * Main menu page. When enabled, it shows the menu tutorial step and subscribes to user and town
 * changes; both events refresh every notification bubble. Its button handlers open content
 * windows, the profile and achievement pages, external sites, or ask the game controller to log
 * out.
 */
using prefabs.profile;
using UnityEngine;
using UnityEngine.UI;
using drataVio.core;
using drataVio.models;
using drataVio.models.profiles;
using drataVio.tutorial;
using scene;
using scene.ui;

namespace prefabs
{
    public class MenuPage : Page
    {
        public AchievementBubble achievementBubble;
        public QuestBubble questBubble;
        public MessageBubble messageBubble;
        public BattleBubble battleBubble;
        public NewsBubble newsBubble;
        public FriendBubble friendBubble;
        
        public Button chatButton;
        public GameObject chatPlaceholder;
        
        public GameController gameController;
        
        private void OnEnable()
        {
            // The tutorial step is queued and shown each time the menu becomes enabled.
            UiController.overlay.feedback.AddTutorialStep(Tutorial.MenuStep()).Show();
            
            // These subscriptions are paired with the removals in OnDisable, so a hidden menu does
            // not refresh its bubbles.
            User.Changed += OnUserChange;
            Town.Changed += OnTownChange;
        }

        private void OnDisable()
        {
            User.Changed -= OnUserChange;
            Town.Changed -= OnTownChange;
        }

        public override string GetTitle()
        {
            return Models.i18n.Get("game.menu");
        }

        public void OnContentButtonClick(string contentTag)
        {
            // The button supplies a content tag that is passed to Window.Show as it is.
            Window.Show(contentTag);
        }

        public void ShowProfilePage()
        {
            UserHelpers.DisplayProfile(Models.user);
        }
        
        public void ShowAchievementPage()
        {
            // The profile page controller is opened first, then told in the callback to switch to
            // achievements.
            UiController.overlay.fullscreenWindow.Show<ProfilePagesController>("profile", fw =>
            {
                fw.ShowAchievements();
            });
        }

        public void OpenExternalSite(string type)
        {
            Models.con.game.OpenExternalSite(type);
        }

        #region detail handling - Logout

        public void OnLogoutButtonClick()
        {
            // Unity's SendMessage calls a method named "Logout" on the components of the game
            // controller's GameObject.
            gameController.SendMessage("Logout");
        }

        #endregion

        #region bubbles

        /// <summary>
        /// Each bubble refreshes itself; user and town changes both lead here, so every bubble is
        /// refreshed for either kind of change.
        /// </summary>
        private void RefreshBubbles()
        {
            achievementBubble.Refresh();
            questBubble.Refresh();
            messageBubble.Refresh();
            battleBubble.Refresh();
            newsBubble.Refresh();
            friendBubble.Refresh();
        }

        public void OnUserChange(object sender, ChangedArgs<User> args)
        {
            RefreshBubbles();
        }
        
        public void OnTownChange(object sender, ChangedArgs<Town> args)
        {
            RefreshBubbles();
        }

        #endregion
    }
}
