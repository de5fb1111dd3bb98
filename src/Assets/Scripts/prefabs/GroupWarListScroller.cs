/*
 * Feeds group war entries into an InfiniteScroll that reuses a few row objects. SetData stores the
 * list and its count, ToFirst restarts scrolling from the top, OnPostSetupItems hooks the update
 * callback and sizes the content, and OnUpdateItem binds one reused row to one list index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using drataVio.core.actions;

namespace prefabs
{
    [RequireComponent(typeof(InfiniteScroll))]
    public class GroupWarListScroller : MonoBehaviour, IInfiniteScrollSetup
    {
        private List<GetGroupWars.GroupWarEntry> _data;

        
        [SerializeField]
        [Range(1,99)]
        private int _max = 30;
        
        
        public void SetData(List<GetGroupWars.GroupWarEntry> data)
        {
            // The count replaces the inspector value, so later sizing and index bounds follow the
            // data.
            _max = data.Count;
            _data = data;
        }
        
        public void ToFirst()
        {
            GetComponent<InfiniteScroll>().Restart(Vector2.up);
        }

        public void OnPostSetupItems()
        {
            var scroller = GetComponent<InfiniteScroll>();

            scroller.onUpdateItem.AddListener(OnUpdateItem);

            // set movement type, because prefab is shared
            transform.parent.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;
            
            // set content size
            var rt = GetComponent<RectTransform>();
            var size = rt.sizeDelta;

            // Content height is row size times row count, for example ItemScale 80 and 12 wars
            // give 960.
            size.y = scroller.ItemScale * this._max;

            rt.sizeDelta = size;
        }

        public void OnUpdateItem(int index, GameObject obj)
        {
            // Indexes outside the list hide the reused row, so no stale entry stays visible.
            if (index < 0 || index >= this._max)
            {
                // empty
                obj.SetActive(false);
                return;
            }
            
            obj.SetActive(true);

            obj.GetComponent<GroupWarListEntry>().SetData(_data[index]);
        }
    }
}
