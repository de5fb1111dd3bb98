/*
 * Changes one user setting, sending the field name and its new value as strings.
 */
using System;

namespace drataVio.core.actions
{
	public sealed class ModifyUser : AbstractUpdate<DefaultResult>
	{
		public ModifyUser(String field, String value)
			: base("modifyUser")
		{
			AddField("field", field);
			AddField("value", value);
		}
	}
}
