using UnityEngine;
using UnityEngine.UI;

namespace drataVio.map
{
	/// <summary>
	/// The marker above the region of the current map iteration: shows the region's name.
	/// MapController keeps it over the region and hides it while the region's sectors are shown.
	/// </summary>
	public class RegionDetails : MonoBehaviour
	{
		public Text _txtName;

		public void SetRegion(string name)
		{
			_txtName.text = name;
		}

		public void Show()
		{
			// Stays hidden while no name is set, so an unnamed region shows no empty marker.
			gameObject.SetActive(!string.IsNullOrEmpty(_txtName.text));
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
