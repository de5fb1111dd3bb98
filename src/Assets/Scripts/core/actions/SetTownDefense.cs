/*
 * Sends units, positions and boosters together in one JSON params field. The reply is parsed with
 * GetBattleInfo's result type.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace drataVio.core.actions
{
    public class SetTownDefense : AbstractUpdate<GetBattleInfo.Result>
    {
        public SetTownDefense(Dictionary<string, Int32> units, Dictionary<string, Int32> positions, List<string> boosters)
            : base("setTownDefense")
        {
            AddField("params", JsonConvert.SerializeObject(new { units, positions, boosters }));
        }
    }
}
