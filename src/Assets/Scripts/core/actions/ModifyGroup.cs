/*
 * Changes one group setting, sending the field name and its new value as strings.
 */
using System;

namespace drataVio.core.actions
{
	public sealed class ModifyGroup : AbstractUpdate<DefaultResult>
	{
		public ModifyGroup(String field, String value)
			: base("modifyGroup")
		{
			AddField("field", field);
			AddField("value", value);
		}
	}
}
