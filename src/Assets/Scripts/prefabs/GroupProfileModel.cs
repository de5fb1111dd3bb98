/*
 * Extends the basic group profile with the full data IGroupProfileable exposes: rank points,
 * members by integer key, texts, recruiting flags, achievements and group war totals.
 */
using System.Collections.Generic;
using drataVio.models;
using drataVio.models.profiles;
using drataVio.models.types;

namespace prefabs
{
    public class GroupProfileModel : GroupProfile, IGroupProfileable
    {
        public int rankPoints { get; set; }
        public Dictionary<int, Group.Member> members { get; set; }
        public string profileText { get; set; }
        public string motd { get; set; }
        public bool applying { get; set; }
        public bool searching { get; set; }
        public List<Achievement> achievements { get; set; }
        public int groupWarsTotal { get; set; }
        public int groupWarsWon { get; set; }
    }
}
