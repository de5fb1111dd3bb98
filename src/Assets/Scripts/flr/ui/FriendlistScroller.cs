/*
 * Adapts the friend list to InfiniteScroll by packing five slots per row, with the add-friend
 * button in the very first slot. SetData computes the row count. OnPostSetupItems sizes the
 * content to that count and registers OnUpdateItem. OnUpdateItem maps each row index to a data
 * range for FriendlistRowEntity.
 */
using System;
using System.Collections.Generic;
using drataVio.models;
using UnityEngine;

namespace prefabs
{
    [RequireComponent(typeof(InfiniteScroll))]
    public class FriendlistScroller : MonoBehaviour, IInfiniteScrollSetup
    {

        private List<User.Friend> _data;
        private int _max;

        public void SetData(List<User.Friend> data)
        {
            // The row count includes one extra slot for the button. E.g. 7 friends need 8 slots,
            // and ceil(8/5) = 2 rows; an empty list still yields 1 row, holding only the button.
            _max = (int) Math.Ceiling((data.Count + 1) / 5.0d);
            _data = data;
        }

        public void Refresh()
        {
            GetComponent<InfiniteScroll>().Restart(Vector2.up);
        }

        public void OnPostSetupItems()
        {
            InfiniteScroll infiniteScroll = GetComponent<InfiniteScroll>();
            infiniteScroll.onUpdateItem.AddListener(OnUpdateItem);

            transform.parent.GetComponent<UnityEngine.UI.ScrollRect>().movementType = UnityEngine.UI.ScrollRect.MovementType.Elastic;

            var rectTransform = GetComponent<RectTransform>();
            var size = rectTransform.sizeDelta;

            // Content height is one item height per row, using _max from the most recent SetData.
            size.y = infiniteScroll.ItemScale * _max;

            rectTransform.sizeDelta = size;
        }

        public void OnUpdateItem(int index, GameObject obj)
        {
            if (index < 0 || index >= _max)
            {
                obj.SetActive(false);
                return;
            }

            obj.SetActive(true);

            // Row 0 starts at -1 (the button slot), row 1 at 4, and row 2 at 9. With 7 friends,
            // row 1 gets i = 4 and j = min(9, 7) = 7, so it shows friends 4 to 6.
            int i = index * 5 - 1;
            int j = Math.Min(i + 5, _data.Count);
            
            obj.GetComponent<FriendlistRowEntity>().SetData(_data, i, j);
        }
    }
}
