// ReSharper disable PossibleMultipleEnumeration

namespace drataVio.core.actions {
	public sealed class AssignOutpost : AbstractUpdate<DefaultResult> {
		/// <summary>
		/// Sends a ware type string and an integer outpost id, which AddField turns into a decimal
		/// string.
		/// </summary>
		public AssignOutpost(string wareType, int outpostID) : base("assignOutpost") {
			AddField("wareType", wareType);
			AddField("outpostID", outpostID);
		}
	}
}
