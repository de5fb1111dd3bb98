/*
 * Serializes the whole dictionary of UnitTraining values, keyed by string, into a single params
 * field.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using drataVio.models;

namespace drataVio.core.actions
{
	public sealed class SetTraining : AbstractUpdate<DefaultResult>
	{
		public SetTraining(Dictionary<string, Town.UnitTraining> training)
			: base("setTraining")
		{
			AddField("params", JsonConvert.SerializeObject(training));
		}
	}
}
