/*
 * Signs the group up for a group war; the request has no fields.
 */
using drataVio.models;

namespace drataVio.core.actions
{
	public sealed class RegisterForGroupWar : AbstractUpdate<DefaultResult>
	{
		public RegisterForGroupWar()
			: base("registerForGroupWar")
		{
		}
	}
}
