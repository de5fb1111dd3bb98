/*
 * On each town change, shows the next-list button only when the town's next list has entries, and
 * writes the entry count into its label.
 */
using UnityEngine;
using UnityEngine.UI;

using drataVio.models;

namespace prefabs
{
	public class NextlistToggler : MonoBehaviour
	{
		public Button _buttonNextlist;
		public Text _nextItemCount;

		private void OnEnable() {
			Town.Changed += OnTownChanged;
		}

		private void OnDisable() {
			Town.Changed -= OnTownChanged;
		}

		private void OnTownChanged(object sender, ChangedArgs<Town> args) {
			Refresh();
		}

		private void Refresh() {
			_buttonNextlist.gameObject.SetActive(Models.town.next.Count > 0);
			_nextItemCount.text = Models.town.next.Count.ToString();
		}
	}
}
