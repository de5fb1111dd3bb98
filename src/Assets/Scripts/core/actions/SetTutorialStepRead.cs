/*
 * Marks the named tutorial step as read on the server.
 */
using System;

namespace drataVio.core.actions
{
	public sealed class SetTutorialStepRead : AbstractUpdate<DefaultResult>
	{
		public SetTutorialStepRead(String name)
			: base("setTutorialStepRead")
		{
			AddField("name", name);
		}
	}
}
