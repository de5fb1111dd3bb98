/*
 * Resets training of the given kind, sent in the field named type.
 */
using System;

namespace drataVio.core.actions
{
	public sealed class ResetTraining : AbstractUpdate<DefaultResult>
	{
		public ResetTraining(String resetType)
			: base("resetTraining")
		{
			AddField("type", resetType);
		}
	}
}
