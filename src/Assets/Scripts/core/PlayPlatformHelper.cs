/*
 * Signs the player in to a game-services platform, links that identity to the game's server
 * account, and mirrors the achievements and leaderboard scores the server returns back to the
 * platform. GetPlayPlatform lazily creates a single GooglePlay instance, whose constructor
 * initializes and activates Play Games. After a successful sign-in, linking waits for the UI's
 * initialized event, sends credentials to the server, and reports any returned achievements and
 * rankings. On a "migration" status it asks whether to attach this device and reports again if the
 * player accepts. GameCenter follows the same flow using identity-verification signatures.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using drataVio.models;
namespace drataVio.core {
	public static class PlayPlatformHelper {

		/// <summary>
		/// Created on the first GetPlayPlatform call and reused afterwards.
		/// </summary>
		private static PlayPlatform instance;


		public static PlayPlatform GetPlayPlatform() {
			if (instance == null) {
				instance = new GooglePlay();
			}

			return instance;
		}

		public static void Connect() {
			var pp = GetPlayPlatform();
			// Skips authentication when the local user is already signed in.
			if (pp == null || pp.IsConnected()) return;
			pp.Connect();
		}

		public class PlayPlatformAchievement {
			public string id;
			public double percentCompleted;

			public PlayPlatformAchievement() {
			}

			public IAchievement ToSocialAchievement() {
				var achievement = Social.CreateAchievement();
				achievement.id = id;
				achievement.percentCompleted = percentCompleted;
				return achievement;
			}
		}

		public abstract class PlayPlatform {

			public abstract void Connect();
			public abstract void LinkAccount();

			public virtual bool IsConnected() {
				return Social.localUser.authenticated;
			}

			public virtual void ReportAchievements(List<PlayPlatformAchievement> achievements) {
				foreach (var a in achievements) {
					// Each report runs without waiting, and its success flag is ignored.
					a.ToSocialAchievement().ReportProgress((bool success) => {});
				}
			}

			public virtual void ReportRankings(Dictionary<string, long> rankings) {
				foreach (var kvp in rankings) {
					// The key is the leaderboard ID and the value is the score.
					Social.ReportScore(kvp.Value, kvp.Key, (bool success) => {});
				}
			}
		}


		private class GooglePlay : PlayPlatform {
			public GooglePlay() {
				PlayGamesClientConfiguration config
				    = new PlayGamesClientConfiguration.Builder().Build();
				PlayGamesPlatform.InitializeInstance(config);
				PlayGamesPlatform.Activate();
			}

			public override void Connect() {
				Social.localUser.Authenticate(OnUserAuthenticate);
			}

			private void OnUserAuthenticate(bool success) {
				if (success) LinkAccount();
			}

			public override void LinkAccount() {
				// Subscribes instead of starting now, so the fetch begins when the UI raises
				// InitializedEvent. Each call adds another handler.
				scene.ui.UiController.InitializedEvent += () => {
					scene.GameController.instance.StartCoroutine(FetchOAuthCoroutine());
				};
			}

			/// <summary>
			/// The token may be empty right after sign-in. The loop waits 1, 2, … up to 10 seconds
			/// between retries, at most 10 waits or 55 seconds in total, and then gives up
			/// silently.
			/// </summary>
			private IEnumerator FetchOAuthCoroutine() {
				var accessToken = PlayGamesPlatform.Instance.GetAccessToken();
				
				float tries = 0;
				while (string.IsNullOrEmpty(accessToken) && tries < 10) {
					yield return new WaitForSeconds(++tries);
					accessToken = ((PlayGamesLocalUser)Social.localUser).accessToken;
				}

				if (!string.IsNullOrEmpty(accessToken)) {
					new actions.AddCredentialsGooglePlay(Social.localUser.id, accessToken)
						.Run((result) => {
							// An "otherAccount" status stops here without reporting or prompting.
							if (result.accountStatus == "otherAccount") return;

							if (result.achievements != null) {
								ReportAchievements(result.achievements);
							}
							if (result.rankings != null) {
								ReportRankings(result.rankings);
							}

							if (result.accountStatus == "migration") {
								Dialog.Show(Models.i18n.Get("googlePlayMigrationTitle"),
									Models.i18n.Get("googlePlayMigrationText"),
									Models.i18n.Get("yes"), (dialog) => {
										dialog.SlideOut();
										// Reuses the token captured by the closure, so the device
										// is attached with the same credentials just sent.
										new actions.AddDeviceWithGooglePlay(Social.localUser.id, accessToken)
											.Run((result2) => {
												if (result2.achievements != null) {
													ReportAchievements(result2.achievements);
												}
												if (result2.rankings != null) {
													ReportRankings(result2.rankings);
												}
											});
									}, Models.i18n.Get("no"), (dialog) => {
										dialog.SlideOut();
									});
							}
						});
				}
			}
		}


		private class GameCenter : PlayPlatform {
			private bool _isConnected;

			public GameCenter() {
				// Replaces the active Social platform, so later Social calls go to Game Center.
				Social.Active = new UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform();
			}

			public override void Connect() {
				Social.localUser.Authenticate(OnAuthFinished);
			}

			private void OnAuthFinished(bool success) {
				// Links at most once per instance, even if authentication reports success again.
				if (success && !_isConnected) {
					_isConnected = true;
					LinkAccount();
				}
			}

			public override void LinkAccount() {
				SealGameCenter.GetIdentityVerificationSignature(OnPlayerSignatureRetrieveResult);
			}

			private void OnPlayerSignatureRetrieveResult(string publicKeyUrl,
			                                             string signature, string salt, string timestamp) {
				// The signature values are captured by the closure and sent only after the UI has
				// initialized.
				scene.ui.UiController.InitializedEvent += () => {
					new actions.AddCredentialsGameCenter(Social.localUser.id, publicKeyUrl, signature, salt, timestamp)
						.Run((result) => {
							if (result.accountStatus == "otherAccount") return;

							if (result.achievements != null) {
								ReportAchievements(result.achievements);
							}
							if (result.rankings != null) {
								ReportRankings(result.rankings);
							}

							if (result.accountStatus == "migration") {
								Dialog.Show(Models.i18n.Get("gameCenterMigrationTitle"),
									Models.i18n.Get("gameCenterMigrationText"),
									Models.i18n.Get("yes"), (dialog) => {
										dialog.SlideOut();
										new actions.AddDeviceWithGameCenter(Social.localUser.id, publicKeyUrl, 
												signature, salt, timestamp)
											.Run((result2) => {
												if (result2.achievements != null) {
													ReportAchievements(result2.achievements);
												}
												if (result2.rankings != null) {
													ReportRankings(result2.rankings);
												}
											});
									}, Models.i18n.Get("no"), (dialog) => {
										dialog.SlideOut();
									});
							}
						});
				};
			}

			public override void ReportAchievements(List<PlayPlatformAchievement> achievements) {
				foreach (var a in achievements) {
					// Percentages are narrowed to float for this call.
					SealGameCenter.ReportAchievement(a.id, (float)a.percentCompleted, true);
				}
			}
		}
	}
}
