/*
 * Coordinates the game scene as a singleton: it swaps the town and map objects, drives the
 * heads-up display and camera when switching, and queues tutorial steps as the user, town and map
 * models change. Awake registers the instance, adds an App if none exists, removes the hover tint
 * from color-tint buttons, subscribes to the static model change events and starts in-app billing.
 * Most UI work is wrapped in delegates added to UiController.InitializedEvent, which ties it to UI
 * initialization.
 */
using scene.ui;
using UnityEngine;
using UnityEngine.UI;
using System;
using drataVio;
using drataVio.core.actions;
using battle;
using drataVio.town;
using drataVio.map;
using prefabs;
using drataVio.models;
using drataVio.models.types;
using drataVio.tutorial;
using drataVio.core;
using drataVio.models.payment;
using scene.audio;
using Unibill;
using Unibill.Impl;
using Newtonsoft.Json;

namespace scene
{
	public class GameController : MonoBehaviour
	{
		public static GameController instance;
		public TownController town;
		public MapController map;
		public BattleController battle;
		public FeedbackController feedback;
		public Button pvpButton;
		public GameObject groupWarCountdown;
		public GameObject groupWarStandings;
		public ChatOverlay chatOverlay;

		void Awake()
		{
			instance = this;
			if (App.instance == null)
			{
				gameObject.AddComponent<App>();
			}

			// FindObjectsOfTypeAll also returns inactive buttons and loaded prefab assets, so
			// hidden windows get the same change; copying normal into highlighted removes the
			// hover tint.
			Button[] allButtons = Resources.FindObjectsOfTypeAll<Button>();
			foreach (Button btn in allButtons)
			{
				if (btn.transition == Selectable.Transition.ColorTint)
				{
					ColorBlock colors = btn.colors;

					colors.highlightedColor = colors.normalColor;
					// ColorBlock is a struct, so the edited copy has to be written back for the
					// button to use it.
					btn.colors = colors;
				}
			}

			ChangeEventSource<User>.Changed += OnUserChanged;
			ChangeEventSource<Group>.Changed += OnGroupChanged;
			ChangeEventSource<Town>.Changed += OnTownChanged;
			ChangeEventSource<Map>.Changed += OnMapChanged;
			ChangeEventSource<All>.Changed += OnAllChanged;

			InitIAP();

			// The chat overlay setting is read only once the UI exists: the current value is
			// applied at once, and then each later change is applied as well.
			UiController.InitializedEvent += delegate()
			{
				Settings.CHAT_OVERLAY.Changed += OnChatOverlayChanged;
				OnChatOverlayChanged(Settings.CHAT_OVERLAY.IsEnabled());
			};
		}

		private void OnChatOverlayChanged(bool isEnabled)
		{
			chatOverlay.SetActive(isEnabled);
		}

		private void OnUserChanged(object sender, ChangedArgs<User> e)
		{
			UiController.InitializedEvent += delegate()
			{
				if (string.IsNullOrEmpty(e.Now.name))
				{
					UiController.overlay.ShowFullscreen("nameOrLogin");
				}
				else
				{
					UiController.overlay.feedback.AddTutorialStep(Tutorial.WelcomeStep()).Show();
				}
			};
			// Unlike the tutorial work, the PvP button's visibility is set immediately; it shows
			// only for rankPoints above zero, so 0 or a negative value hides it.
			pvpButton.SetActive(e.Now.rankPoints > 0);
		}
		
		private void OnAllChanged(object sender, ChangedArgs<All> args)
		{
			RefreshGroupWarInfo();
		}

		private void OnGroupChanged(object sender, ChangedArgs<Group> args)
		{
			RefreshGroupWarInfo();
		}

		/// <summary>
		/// Called from both the All and Group handlers because the countdown reads Models.all and
		/// Models.group. Example: in a group, with no next war time but a registration present, the
		/// countdown is shown; the standings need a non-null groupWar.
		/// </summary>
		private void RefreshGroupWarInfo()
		{
			groupWarCountdown.SetActive(Models.user.hasGroup && (Models.all.nextGroupWar.HasValue || Models.group.groupWarRegistration != null));
			groupWarStandings.SetActive(Models.user.hasGroup && Models.group.groupWar != null);
		}
		
		private void OnTownChanged(object sender, ChangedArgs<Town> args)
		{
			UiController.InitializedEvent += delegate()
			{
				UiController.overlay.feedback
					.AddTutorialStep(Tutorial.MainBuildingStep())
					.AddTutorialStep(Tutorial.TrainingStep())
					.AddTutorialStep(Tutorial.ChurchReadyStep())
					.AddTutorialStep(Tutorial.EnergyStep())
					.Show();
			};
		}
		
		private void OnMapChanged(object sender, ChangedArgs<Map> args)
		{	
			UiController.InitializedEvent += delegate()
			{
				UiController.overlay.feedback
                    .AddTutorialStep(Tutorial.OutpostAvailableStep())
					.Show();
			};
		}

		public void ToggleMap()
		{
			UiController.InitializedEvent += delegate()
			{
				Sound.WINDOW_OPEN.Play();
				
				// The town object's active state decides the direction: if the town is active, the
				// view switches to the map; otherwise the town camera is reset and the town is
				// shown without ShowTown's callback path.
				if (town.gameObject.activeSelf)
				{
					UiController.headUpDisplay.HideBuildingMenu();
					ShowMap();
				}
				else
				{
					town.cameraController.SetView(drataVio.town.CameraController.TOWN, false, null, false);
					UiController.headUpDisplay.Show(HeadUpDisplayController.View.MAIN);
					ShowTownSimple();
				}
			};
		}

		/// <summary>
		/// animateCamera is not passed to SetView; when false, it only makes the HUD show right
		/// away as well as in the camera callback. With resetCamera false, blackFinishedDelegate is
		/// never called.
		/// </summary>
		public void ShowTown(bool resetCamera = true, bool animateCamera = true, ScreenFader.BlackFinishedDelegate blackFinishedDelegate = null)
		{
			map.gameObject.SetActive(false);
			town.gameObject.SetActive(true);

			if (resetCamera)
			{
				town.cameraController.SetView(drataVio.town.CameraController.TOWN, true, delegate() {
					if (blackFinishedDelegate != null)
					{
						blackFinishedDelegate();
					}

					UiController.headUpDisplay.Show(HeadUpDisplayController.View.MAIN);
				}, false);

				if (!animateCamera)
				{
					UiController.headUpDisplay.Show(HeadUpDisplayController.View.MAIN);
				}
			}
			else
			{
				UiController.headUpDisplay.Show(HeadUpDisplayController.View.MAIN);
			}
		}

		public void ShowTownSimple()
		{
			map.gameObject.SetActive(false);
			town.gameObject.SetActive(true);
		}

		public void ShowMap()
		{
            // Uses this controller's own feedback field, not UiController.overlay.feedback, and
            // combines the MAIN and MAP HUD flags before swapping the active objects.
            feedback.AddTutorialStep(Tutorial.MapStep())
                    .AddTutorialStep(Tutorial.VictoryStep())
                    .AddTutorialStep(Tutorial.MapRestartedStep())
                    .Show();
            UiController.headUpDisplay.Show(HeadUpDisplayController.View.MAIN | HeadUpDisplayController.View.MAP);
			town.gameObject.SetActive(false);
			map.gameObject.SetActive(true);
		}

		public void ShowPvPDetails()
		{
			new GetDuelOpponent()
				.SetButton(pvpButton)
				.Run(delegate(GetDuelOpponent.Result result) {
					if (result.duel.IsBattleActive())
					{
                                            instance.GetBattleController().ShowBattlePlay(result.duel.GetActiveBattle().battleID, global::battle.BattleReturnFlag.RETURN_TO_MAP, null, false);
					}
					else
					{
                                            Window.Show<PvPDetailsPage>("pvpDetails", delegate(PvPDetailsPage page) {
							page.UpdateData(result.duel);
						});
					}
				});
		}

		private void InitIAP()
		{
			// The purchase handler is attached before Initialise, so events raised from
			// initialisation onward reach it.
			Unibiller.onPurchaseCompleteEvent += OnIAPComplete;
			Unibiller.Initialise(null);
		}

		private void OnIAPComplete(PurchaseEvent e)
		{
			// Each platform's receipt is sent to the server in its own form. Google's JSON is
			// split into payload and signature, Apple and Mac receipts go as the raw string, and
			// Amazon's is split into user and receipt ids. The result is not inspected;
			// Payment.Refresh runs in each callback.
			switch(Unibiller.BillingPlatform)
			{
			case BillingPlatform.GooglePlay:
				GooglePlayReceipt googleReceipt = JsonConvert.DeserializeObject<GooglePlayReceipt>(e.Receipt);
				new PayGooglePayment(googleReceipt.json, googleReceipt.signature)
					.Run(delegate(DefaultResult result) {
						Payment.Refresh();
					});
				break;
			case BillingPlatform.AppleAppStore:
			case BillingPlatform.MacAppStore:
				new PayApplePayment(e.Receipt)
					.Run(delegate(DefaultResult result) {
						Payment.Refresh();
					});
				break;
			case BillingPlatform.AmazonAppstore:
				AmazonReceipt amazonReceipt = JsonConvert.DeserializeObject<AmazonReceipt>(e.Receipt);
				new PayAmazonPayment(amazonReceipt.userId, amazonReceipt.receiptId)
					.Run(delegate(DefaultResult result) {
						Payment.Refresh();
					});
				break;
			default:
				throw new ArgumentException("BillingPlatform not implemented:" + Unibiller.BillingPlatform);
			}
		}

		public void Logout()
		{
                    new LogoutUser().Run();
		}

		public void Quit()
		{
			Application.Quit();
		}

		public TownController GetTownController()
		{
			return town;
		}

		public MapController GetMapController()
		{
			return map;
		}

		public BattleController GetBattleController()
		{
			return battle;
		}
	}
}
