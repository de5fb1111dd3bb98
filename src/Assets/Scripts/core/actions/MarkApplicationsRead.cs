/*
 * Tells the server the group applications have been read; the request has no fields.
 */
using drataVio.models;

namespace drataVio.core.actions
{
	class MarkApplicationsRead : AbstractUpdate<DefaultResult>
	{
		public MarkApplicationsRead()
			: base("markApplicationsRead")
		{
		}
	}
}
