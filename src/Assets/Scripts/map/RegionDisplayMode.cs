/*
 * The states a map region can be displayed in.
 */
namespace drataVio.map
{
	public enum RegionDisplayMode
	{
		DEFAULT,
		CURRENT,
		CONQUERED,
		CONQUERED_OUTPOST,
		OUTPOST,
		GROUP
	}
}
