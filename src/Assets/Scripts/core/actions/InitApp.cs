/*
 * At startup, sends device identity, platform, device name and model, stored token, locale, app
 * version and socket ID, together with the newest chat message IDs known locally. On success it
 * passes the returned token to the device identifier. If the server reports an active PIN, it
 * arranges for the PIN screen to open later.
 */
using System;

using UnityEngine;

using drataVio.models.chat;

using scene.ui;

namespace drataVio.core.actions
{
	public sealed class InitApp : AbstractUpdate<InitApp.Result>
	{
		public InitApp(String socketID) : base("initApp")
		{
			var di = App.instance.deviceIdentifier;

			AddField("udid", di.GetUdid());
			AddField("udidType", di.GetUdidType());
			AddField("platform", (Int32)Application.platform);
			AddField("deviceName", SystemInfo.deviceName);
			AddField("deviceModel", SystemInfo.deviceModel);
			AddField("token", di.GetToken());
			AddField("lang", App.Locale.TwoLetterISOLanguageName);
			AddField("v", App.APP_VERSION);
			AddField("socketID", socketID);
			// Highest message IDs already held for the global and group channels, read from local
			// chat state.
			AddField("globalMessageID", Chat.GetMaxMessageID("global"));
			AddField("groupMessageID", Chat.GetMaxMessageID("group"));
		}

		#region Result

		public sealed class Result : DefaultResult
		{
			public Boolean hasActivePin;
			public String token;
		}

		#endregion

		#region OnSuccess

		protected override void OnSuccess(Result result)
		{
			App.instance.deviceIdentifier.MaybeUpdate(result.token);

			// The PIN screen is not shown here. It is deferred until UiController raises its
			// initialized event, which then opens the enterPin overlay.
			if (result.hasActivePin)
				UiController.InitializedEvent += DisplayPinDialog;
		}

		#endregion

		#region DisplayPinDialog

		private static void DisplayPinDialog()
		{
			UiController.overlay.ShowFullscreen("enterPin");
		}

		#endregion
	}
}
