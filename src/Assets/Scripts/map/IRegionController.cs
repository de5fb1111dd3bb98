/*
 * A map region controller that can display its sectors.
 */
namespace drataVio.map
{
	public interface IRegionController
	{
		void ShowSectors();
	}
}
