/*
 * Base achievement record whose static data is looked up in Models.con.achievements by acvID, per
 * instance or by a given ID.
 */
namespace drataVio.models.types {
	public class Achievement
    {
        public int acvID;
        public int stage;

        public Constants.Achievement GetCon()
        {
            return Models.con.achievements[this.acvID];
        }

        public static Constants.Achievement GetAcvCon(int acvID)
        {
            return Models.con.achievements[acvID];
        }
    }
}
