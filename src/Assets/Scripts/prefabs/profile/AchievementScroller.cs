/*
 * Feeds achievements to an InfiniteScroll two per row. SetData must run before Refresh or any item
 * update, because both index into the stored list, and it turns _max into the row count.
 * OnPostSetupItems hooks item updates and sizes the content. Refresh rebinds the existing row
 * objects, reading each row's index from its object name.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using prefabs.profile;
using System;
using System.Collections.Generic;
using drataVio.models;

namespace prefabs.profile {
    [RequireComponent(typeof(InfiniteScroll))]
	public class AchievementScroller : MonoBehaviour, IInfiniteScrollSetup {
		[Range(1, 99)]
		[SerializeField] private int _max = 50;

		private List<Constants.Achievement> _data;

        public void SetData(List<Constants.Achievement> data) {
            // Rounds up: 7 achievements give 4 rows, and the last row has only a left card.
            _max = (int)Math.Ceiling(data.Count / 2f);
            _data = data;
        }

		public void Refresh() {
            this.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;

            foreach (Transform child in this.transform) {
                int idx;
				// A name that does not parse leaves idx at 0, so that child is bound as the first
				// row.
				int.TryParse(child.name, out idx);

                if (idx >= _max)
                    continue;

                // Turns the row index into the left item's list index; row 3 shows items 6 and 7.
                idx *= 2;

                var acvLeft = _data[idx];
                Constants.Achievement acvRight = null;

                if (idx + 1 < _data.Count)
                    acvRight = _data[idx + 1];

                child.GetComponent<AchievementRowEntity>().SetData(acvLeft, acvRight);
            }
        }

		public void OnPostSetupItems() {
			InfiniteScroll infiniteScroll = GetComponent<InfiniteScroll>();

			infiniteScroll.onUpdateItem.AddListener(OnUpdateItem);

			this.transform.parent.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;
			
			var rt = this.GetComponent<RectTransform>();
			var size = rt.sizeDelta;
			// Content height is the item size times the row count, so the scroll range covers
			// every row.
			size.y = infiniteScroll.ItemScale * _max;
			
			rt.sizeDelta = size;
		}

        public void OnUpdateItem(int index, GameObject obj) {
            // Indices outside 0 to _max - 1 hide the row instead of reading past the list.
            if (index < 0 || index >= _max) {
                obj.SetActive(false);
                return;
            } else
                obj.SetActive(true);

            index *= 2;

            var acvLeft = _data[index];
            Constants.Achievement acvRight = null;

            if (index + 1 < _data.Count)
                acvRight = _data[index + 1];

            obj.GetComponent<AchievementRowEntity>().SetData(acvLeft, acvRight);
        }
	}
}
