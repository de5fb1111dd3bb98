/*
 * Supplies rows to an InfiniteScroll on the same object. SetData sets the list and its length,
 * OnPostSetupItems sizes the content to match, and OnUpdateItem fills or hides each recycled row
 * by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using scene;
using drataVio.models;
using drataVio.core.actions;

namespace prefabs {

	[RequireComponent(typeof(InfiniteScroll))]
	public class TransportScroller : MonoBehaviour, IInfiniteScrollSetup {

		private string _type;
		private List<GetTransports.TransportEntry> _data;

		[SerializeField][Range(1f, 99f)] private int _max = 30;

		public void SetData(List<GetTransports.TransportEntry> data, string type) {
			// The list length replaces the serialized maximum, so the height set in
			// OnPostSetupItems matches the data only when SetData ran first.
			_max = data.Count;
				
			_data = data;
			_type = type;
		}

		public void ToFirst() {
			GetComponent<InfiniteScroll>().Restart(Vector2.up);
		}

		public void Refresh() {
			Vector2 normalizedPosition = transform.parent.GetComponent<ScrollRect>().normalizedPosition;
			// Restarting at the current scroll position redraws rows without jumping back to the
			// top.
			GetComponent<InfiniteScroll> ().Restart (normalizedPosition);
		}

		public void OnPostSetupItems() {
			InfiniteScroll infinite = GetComponent<InfiniteScroll>();

			infinite.onUpdateItem.AddListener(OnUpdateItem);

			transform.parent.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;

			RectTransform rect = GetComponent<RectTransform>();
			Vector2 size = rect.sizeDelta;
			// Content height is one item height per entry: 12 entries at 40 units give 480.
			size.y = infinite.ItemScale * _max;
			rect.sizeDelta = size;
		}

		public void OnUpdateItem(int index, GameObject obj) {
			if (index < 0 || index >= _max) {
				obj.SetActive (false);
			} else {
				obj.SetActive (true);
				obj.GetComponent<TransportEntry> ().SetData (_data [index], _type);
			}
		}

	}

}
