/*
 * Supplies quest rows to an InfiniteScroll on the same object, sizing the content from the quest
 * count and filling or hiding recycled rows by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using scene;
using drataVio.models;
using drataVio.core.actions;

namespace prefabs {
	[RequireComponent(typeof(InfiniteScroll))]
	public class QuestScroller : MonoBehaviour, IInfiniteScrollSetup {

		private List<User.UserQuest> _data;

		[SerializeField][Range(1f, 99f)] private int _max = 30;

		public void SetData(List<User.UserQuest> data ) {
			// The quest count replaces the serialized maximum, and both the content height and the
			// index check in OnUpdateItem use it.
			_max = data.Count;

			_data = data;
		}

		public void ToFirst() {
			GetComponent<InfiniteScroll>().Restart(Vector2.up);
		}

		public void OnPostSetupItems() {
			InfiniteScroll infinite = GetComponent<InfiniteScroll>();

			infinite.onUpdateItem.AddListener(OnUpdateItem);

			transform.parent.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;

			RectTransform rect = GetComponent<RectTransform>();
			Vector2 size = rect.sizeDelta;
			size.y = infinite.ItemScale * _max;
			rect.sizeDelta = size;
		}

		public void OnUpdateItem(int index, GameObject obj) {
			// Slots outside 0 to count-1 are hidden rather than filled.
			if (index < 0 || index >= _max) {
				obj.SetActive (false);
			} else {
				obj.SetActive (true);
				obj.GetComponent<QuestEntity> ().SetData (_data [index]);
			}
		}

	}
}
