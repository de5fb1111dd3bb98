/*
 * Orders num units of a class. A negative count throws before any field is added, while zero
 * passes.
 */
using System;

using drataVio.models;

namespace drataVio.core.actions
{
	public class RecruitUnits : AbstractUpdate<DefaultResult>
	{
		public RecruitUnits(UnitClass clazz, Int32 num) : base("recruitUnits")
		{
			if (num < 0)
				throw new ArgumentException("num = " + num);

			AddField("class", clazz.ToString());
			AddField("num", num);
		}
	}
}
