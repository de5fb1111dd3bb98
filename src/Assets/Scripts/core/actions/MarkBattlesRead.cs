/*
 * Tells the server the battles have been read; the request has no fields.
 */
using drataVio.models;

namespace drataVio.core.actions
{
	class MarkBattlesRead : AbstractUpdate<DefaultResult>
	{
		public MarkBattlesRead()
			: base("markBattlesRead")
		{
		}
	}
}
