/*
 * Tells the server the achievements have been read; the request has no fields.
 */
using drataVio.models;

namespace drataVio.core.actions
{
	class MarkAchievementsRead : AbstractUpdate<DefaultResult>
	{
		public MarkAchievementsRead()
			: base("markAchievementsRead")
		{
		}
	}
}
