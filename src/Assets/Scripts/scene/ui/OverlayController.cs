/*
 * Opens overlay windows such as shop pages, build pages and fullscreen windows, playing the
 * window-open sound for shop and build pages. Feedback events are registered only after the UI
 * reports initialization. ShowCoinShop opens the coin page without that sound and also queues and
 * shows the shop tutorial step.
 */
namespace scene.ui {
	using UnityEngine;
	using prefabs;
	using scene.audio;
	using drataVio.core;
	using drataVio.models;
	using drataVio.models.types;
	using drataVio.tutorial;
	
	public class OverlayController : MonoBehaviour {
		
		public Dialog dialog;
		public Shop shop;
		public Build build;
		public FullscreenWindowController fullscreenWindow;
		public FeedbackController feedback;
		public SectorLiberation sectorLiberation;
		public GroupWarResult groupWarResult;
		public BattleReport battleReport;
		public PaymentPopup paymentPopup;
		
		private void OnEnable() {
			// Once the UI is initialized, the add accessor runs the handler at once, so every
			// later enable registers the feedback events again.
			UiController.InitializedEvent += delegate {
				feedback.RegisterEvents();
			};
		}
		
		public void ShowShop(string pageTag) {
			Sound.WINDOW_OPEN.Play();
			shop.ShowPage(pageTag);
		}
		
		public void ShowBuild(string pageTag) {
			Sound.WINDOW_OPEN.Play();
			build.ShowPage(pageTag);
		}
		
		public void ShowCoinShop() {
			shop.ShowPage("shop_coins");
			feedback.AddTutorialStep(Tutorial.ShopStep()).Show();
		}
		
		public void ShowFullscreen<T>(string tag, FullscreenWindowController.FullscreenWindowInit<T> fullscreenWindowInit) where T : FullscreenWindow {
			fullscreenWindow.Show<T>(tag, fullscreenWindowInit);
		}
		
		public void ShowFullscreen(string tag) {
			fullscreenWindow.Show(tag);
		}
		
		public void HideFullscreen() {
			fullscreenWindow.Hide();
		}
	}
}
