/*
 * Sends a pin string as the only field besides the action.
 */
namespace drataVio.core.actions {
	public class AddDeviceWithPin : AbstractUpdate<DefaultResult> {
		public AddDeviceWithPin(string pin) : base("addDeviceWithPin") {
			AddField("pin", pin);
		}
	}
}
