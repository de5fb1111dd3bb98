using System;

namespace drataVio.core.actions
{
	public sealed class ModifyUser : AbstractUpdate<DefaultResult>
	{
		public ModifyUser(String param, String value)
			: base("modifyUser")
		{
			AddField("field", param);
			AddField("value", value);
		}
	}
}
