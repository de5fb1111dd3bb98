using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace drataVio.core.actions
{
    public class SetTownDefense : AbstractUpdate<GetBattleInfo.Result>
    {
        public SetTownDefense(Dictionary<string, Int32> _units, Dictionary<string, Int32> _positions, List<string> _boosters)
            : base("setTownDefense")
        {
            AddField("params", JsonConvert.SerializeObject(new { units = _units, positions = _positions, boosters = _boosters }));
        }
    }
}
