/*
 * Withdraws the group from a group war; the request has no fields.
 */
using drataVio.models;

namespace drataVio.core.actions
{
	public sealed class UnregisterFromGroupWar : AbstractUpdate<DefaultResult>
	{
		public UnregisterFromGroupWar()
			: base("unregisterFromGroupWar")
		{
		}
	}
}
