/*
 * Declares four requests that attach a login to the account: one with an email, one with a
 * Facebook token, and two that send Game Center or Google Play identity data as fields. The last
 * two have their own result types. These add an account status, a list of achievements and a
 * rankings map with long values to the default result. The device requests in other files reuse
 * these result types.
 */
using System.Collections.Generic;

namespace drataVio.core.actions {
	public class AddCredentials : AbstractUpdate<DefaultResult> {
		public AddCredentials(string email) : base("addCredentials") {
			AddField("email", email);
		}
	}

	public class AddCredentialsFacebook : AbstractUpdate<DefaultResult> {
		public AddCredentialsFacebook(string facebookToken) : base("addCredentialsFacebook") {
			AddField("facebookToken", facebookToken);
		}
	}

	public class AddCredentialsGameCenter : AbstractUpdate<AddCredentialsGameCenter.Result> {
		public AddCredentialsGameCenter(string playerID, string publicKeyUrl, string signatureBase64, string saltBase64, string timestamp) : base("addCredentialsGameCenter") {
			AddField("playerID", playerID);
			AddField("publicKeyUrl", publicKeyUrl);
			AddField("signatureBase64", signatureBase64);
			AddField("saltBase64", saltBase64);
			AddField("timestamp", timestamp);
		}

		public sealed class Result : DefaultResult {
			public string accountStatus;
			public List<PlayPlatformHelper.PlayPlatformAchievement> achievements;
			public Dictionary<string, long> rankings;
		}
	}

	public class AddCredentialsGooglePlay : AbstractUpdate<AddCredentialsGooglePlay.Result> {
		public AddCredentialsGooglePlay(string playerID, string accessToken) : base("addCredentialsGooglePlay") {
			AddField("playerID", playerID);
			AddField("accessToken", accessToken);
		}

		public sealed class Result : DefaultResult {
			public string accountStatus;
			public List<PlayPlatformHelper.PlayPlatformAchievement> achievements;
			public Dictionary<string, long> rankings;
		}
	}
}
