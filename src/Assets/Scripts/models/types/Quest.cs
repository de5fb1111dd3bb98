/*
 * Base quest record whose static data is looked up in Models.con.quests by questID.
 */
namespace drataVio.models.types {
	public class Quest
    {
        public int questID;
        public int level;
        
        public Constants.Quest GetCon()
        {
            return Models.con.quests[this.questID];
        }
    }
}
