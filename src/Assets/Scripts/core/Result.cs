/*
 * Base for result payloads, carrying status, message, serverIn/serverOut values, and block and
 * update flags.
 */
namespace drataVio.core {
	public abstract class Result {
		public string status;
		public string msg;
		public double serverIn;
		public double serverOut;
		public bool isBlocked;
		public bool needsUpdate;
	}
}
