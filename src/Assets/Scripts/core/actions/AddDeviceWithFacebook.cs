/*
 * Sends a Facebook token under the action addDeviceWithFacebook and expects the default result.
 */
namespace drataVio.core.actions {
	public class AddDeviceWithFacebook : AbstractUpdate<DefaultResult> {
		public AddDeviceWithFacebook(string facebookToken) : base("addDeviceWithFacebook") {
			AddField("facebookToken", facebookToken);
		}
	}
}
