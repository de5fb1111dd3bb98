/*
 * Switches the head-up display between panel groups selected by a combination of View flags, and
 * refreshes its bubbles when user, group or town data change. Show activates each panel whose flag
 * is set and deactivates the rest, and it records the set so Hide can subtract flags from it.
 * While the chat overlay setting is on, battle views close the chat and later views reopen it if
 * it had been open. Event subscriptions live only between OnEnable and OnDisable.
 */
namespace scene.ui {
	using System;
	using UnityEngine;
	using prefabs;
	using drataVio.core;
	using drataVio.models;
	using drataVio.models.types;
	
	public class HeadUpDisplayController : MonoBehaviour {
		
		public GameObject main;
		public prefabs.BuildingMenu buildingMenu;
		public GameObject battlePlay;
		public GameObject battleStart;
		public GameObject battleDefence;
		public GameObject map;
		public GroupBubble groupBubble;
		public TrainingBubble trainingBubble;
		public MenuBubble menuBubble;
		public GameObject exitTown;
		
		/// <summary>
		/// Starts as MAIN without Show having run, so the panels keep their scene state until the
		/// first call.
		/// </summary>
		private HeadUpDisplayController.View _views = View.MAIN;
		
		public enum ChatOverlayState {
			UNSET = 0,
			OPEN = 1,
			CLOSED = 2
		}
		
		/// <summary>
		/// UNSET means no remembered chat state; the state is captured at the first Show after a
		/// reset and cleared once a non-battle view applies it.
		/// </summary>
		private ChatOverlayState _chatOverlayState = ChatOverlayState.UNSET;
		
		[Flags]
		public enum View {
			NONE = 0,
			MAIN = 1 << 0,
			PLAY = 1 << 1,
			START = 1 << 2,
			DEFENCE = 1 << 3,
			MAP = 1 << 4,
			EXIT_TOWN = 1 << 5
		}
		
		void OnEnable() {
			ChangeEventSource<User>.Changed += OnUserChanged;
			ChangeEventSource<Group>.Changed += OnGroupChanged;
			ChangeEventSource<Town>.Changed += OnTownChanged;
		}
		
		void OnDisable() {
			ChangeEventSource<User>.Changed -= OnUserChanged;
			ChangeEventSource<Group>.Changed -= OnGroupChanged;
			ChangeEventSource<Town>.Changed -= OnTownChanged;
		}
		
		public void Show(View viewsToShow) {
			_views = viewsToShow;
			main.SetActive((viewsToShow & View.MAIN) == View.MAIN);
			battlePlay.SetActive((viewsToShow & View.PLAY) == View.PLAY);
			battleStart.SetActive((viewsToShow & View.START) == View.START);
			battleDefence.SetActive((viewsToShow & View.DEFENCE) == View.DEFENCE);
			map.SetActive((viewsToShow & View.MAP) == View.MAP);
			exitTown.SetActive((viewsToShow & View.EXIT_TOWN) == View.EXIT_TOWN);
			AdjustChatOverlay(viewsToShow);
		}
		
		/// <summary>
		/// Example: with the chat open, Show(PLAY) records OPEN and toggles the chat closed; a
		/// later Show(MAIN) sees it closed with OPEN recorded, reopens it and resets to UNSET. NONE
		/// returns early, so HideAll keeps the remembered state.
		/// </summary>
		private void AdjustChatOverlay(View viewsToShow) {
			if (!Settings.CHAT_OVERLAY.IsEnabled() || viewsToShow == View.NONE) {
				return;
				
			}
			
			ChatOverlay chatOverlay = GameController.instance.chatOverlay;
			
			if (_chatOverlayState == ChatOverlayState.UNSET) {
				_chatOverlayState = chatOverlay.IsOpen() ? ChatOverlayState.OPEN : ChatOverlayState.CLOSED;
			}
			
			// Any battle flag (START, DEFENCE or PLAY) counts, even when it is combined with other
			// views.
			if ((viewsToShow & View.START) == View.START || (viewsToShow & View.DEFENCE) == View.DEFENCE || (viewsToShow & View.PLAY) == View.PLAY) {
				if (chatOverlay.IsOpen()) {
					chatOverlay.ToggleChat();
				}
			}
			else {
				if (!chatOverlay.IsOpen() && _chatOverlayState == ChatOverlayState.OPEN) {
					chatOverlay.ToggleChat();
				}
				
				_chatOverlayState = ChatOverlayState.UNSET;
			}
		}
		
		/// <summary>
		/// Example: with MAIN | MAP shown, Hide(MAP) calls Show(MAIN); flags that were not shown
		/// change nothing but are still reapplied.
		/// </summary>
		public void Hide(View viewsToHide) {
			Show(_views & ~viewsToHide);
		}
		
		public void HideAll() {
			Show(View.NONE);
		}
		
		public void ShowBuildingMenu(string type) {
			Window.Hide(Window.IsVisible());
			buildingMenu.Show(type);
		}
		
		public void HideBuildingMenu() {
			buildingMenu.Hide();
		}
		
		private void OnUserChanged(object sender, ChangedArgs<User> e) {
			groupBubble.Refresh();
			menuBubble.Refresh();
		}
		
		private void OnGroupChanged(object sender, ChangedArgs<Group> e) {
			groupBubble.Refresh();
		}
		
		private void OnTownChanged(object sender, ChangedArgs<Town> e) {
			trainingBubble.Refresh();
		}
	}
}
