/*
 * Asks the server to take the current user out of their group, with no fields.
 */
using drataVio.models;

namespace drataVio.core.actions
{
	public sealed class LeaveGroup : AbstractUpdate<DefaultResult>
	{
		public LeaveGroup()
			: base("leaveGroup")
		{
		}
	}
}
