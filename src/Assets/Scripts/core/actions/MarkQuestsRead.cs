/*
 * Tells the server the quests have been read; the request has no fields.
 */
using drataVio.models;

namespace drataVio.core.actions
{
	class MarkQuestsRead : AbstractUpdate<DefaultResult>
	{
		public MarkQuestsRead()
			: base("markQuestsRead")
		{
		}
	}
}
