/*
 * Extends a group profile with settable rank points, members by integer key, profile text,
 * applying and searching flags, achievements, and group-war totals and wins.
 */
using System.Collections.Generic;
using drataVio.models.types;

namespace drataVio.models.profiles
{
    public interface IGroupProfileable : IGroupProfile
    {
        int rankPoints { get; set; }
        Dictionary<int, Group.Member> members { get; set; }
        string profileText { get; set; }
        bool applying { get; set; }
        bool searching { get; set; }
        List<Achievement> achievements { get; set; }
        int groupWarsTotal { get; set; }
        int groupWarsWon { get; set; }
    }
}
