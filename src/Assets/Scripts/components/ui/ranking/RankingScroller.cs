/*
 * Feeds ranking data to the InfiniteScroll on the same object. It sizes the scroll content to the
 * number of entries and binds each item the scroller updates to the profile at that item's index.
 */
using System.Collections.Generic;
using System.Linq;
using drataVio.models.profiles;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
	[RequireComponent(typeof(InfiniteScroll))]
	public class RankingScroller : MonoBehaviour, IInfiniteScrollSetup
	{
		const int HOF_LEADERS_COUNT = 3;
		List<IProfile> _data = null;

		[Range(1, 99)]
		[SerializeField]
		int _max = 50;

		public void SetData(List<IProfile> data)
		{
			// The inspector limit is replaced by the list length.
			_max = data.Count;
			_data = data;
		}

		List<IProfile> GetHofLeaders()
		{
			return _data.Take(HOF_LEADERS_COUNT).ToList();
		}

		public void ToFirst()
		{
			var scroller = GetComponent<InfiniteScroll>();
			scroller.Restart(Vector2.up);
		}

		public void OnPostSetupItems()
		{
			var scroller = GetComponent<InfiniteScroll>();
			scroller.onUpdateItem.AddListener(OnUpdateItem);
			var scrollRect = transform.parent.GetComponent<ScrollRect>();
			scrollRect.movementType = ScrollRect.MovementType.Clamped;

			var rect = GetComponent<RectTransform>();
			var size = rect.sizeDelta;
			// Content height is item scale times entry count, e.g. 40 with 25 entries gives 1000.
			// It uses _max as it stands when this runs.
			size.y = scroller.ItemScale * _max;
			rect.sizeDelta = size;
		}

		public void OnUpdateItem(int index, GameObject obj)
		{
			// Indexes outside 0 to _max - 1 are hidden. In-range indexes read _data, so SetData
			// must come first.
			if (index < 0 || index >= _max) {
				obj.SetActive(false);
				return;
			}

			obj.SetActive(true);

			_data[index].Accept(obj.GetComponent<RankingEntry>());
		}
	}
}
