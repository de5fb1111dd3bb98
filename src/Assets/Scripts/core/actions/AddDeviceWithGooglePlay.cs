/*
 * Sends a Google Play player id and access token, reusing AddCredentialsGooglePlay.Result for the
 * reply.
 */
namespace drataVio.core.actions {
	public class AddDeviceWithGooglePlay : AbstractUpdate<AddCredentialsGooglePlay.Result> {
		public AddDeviceWithGooglePlay(string playerID, string accessToken) : base("addDeviceWithGooglePlay") {
			AddField("playerID", playerID);
			AddField("accessToken", accessToken);
		}
	}
}
