/*
 * Wraps the Facebook SDK. Init reports app activation after the SDK finishes initializing and then
 * runs the optional callback. OnResume reports activation again only once the SDK is initialized.
 * GetAccessToken passes the current token to its callback, first prompting a login with email read
 * permission when no user is logged in.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;

namespace drataVio.core {
	public static class FacebookHelper {
		private static List<string> SCOPE = new List<string>() { "email" };

		public delegate void FacebookAccessTokenDelegate(string accessToken);

		public static void Init(InitDelegate callback = null) {
			FB.Init(() => {
				FB.ActivateApp();
				if (callback != null) callback();
			});
		}

		public static void OnResume() {
			if (FB.IsInitialized) {
				FB.ActivateApp();
			}
		}

		public static void GetAccessToken(FacebookAccessTokenDelegate callback) {
			// Calling before Init has completed throws.
			if (!FB.IsInitialized) throw new InvalidOperationException("facebook sdk isn't initialized");
			if (IsLoggedIn()) {
				callback(AccessToken.CurrentAccessToken.TokenString);
			} else {
				FB.LogInWithReadPermissions(SCOPE, result => {
					if (IsLoggedIn()) {
						callback(result.AccessToken.TokenString);
					} else {
						// A cancelled or failed login still calls back, with an empty string.
						callback(string.Empty);
					}
				});
			}
		}

		public static bool IsLoggedIn() {
			return FB.IsLoggedIn;
		}
	}
}
