using System;

namespace drataVio.core.actions
{
	public sealed class ModifyGroup : AbstractUpdate<DefaultResult>
	{
		public ModifyGroup(String param, String value)
			: base("modifyGroup")
		{
			AddField("field", param);
			AddField("value", value);
		}
	}
}
