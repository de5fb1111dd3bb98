/*
 * Sends the same five Game Center fields as AddCredentialsGameCenter under its own action name. It
 * reuses that class's Result, with account status, achievements and rankings.
 */
namespace drataVio.core.actions {
	public class AddDeviceWithGameCenter : AbstractUpdate<AddCredentialsGameCenter.Result> {
		public AddDeviceWithGameCenter(string playerID, string publicKeyUrl, string signatureBase64, string saltBase64, string timestamp) : base("addDeviceWithGameCenter") {
			AddField("playerID", playerID);
			AddField("publicKeyUrl", publicKeyUrl);
			AddField("signatureBase64", signatureBase64);
			AddField("saltBase64", saltBase64);
			AddField("timestamp", timestamp);
		}
	}
}
