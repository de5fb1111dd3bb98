using System.Collections.Generic;
using drataVio.core.actions;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    [RequireComponent(typeof (InfiniteScroll))]
    public class GroupListScroller : MonoBehaviour, IInfiniteScrollSetup
    {

        //Members
        List<SearchGroup.GroupInfo> _data;

        //Fields
        [Range(1, 99)]
        [SerializeField]
        private int _max = 30;

        //Update data
        public void SetData(List<SearchGroup.GroupInfo> data)
        {
            // _max follows the data count and overrides the serialized value; an empty list hides
            // every item.
            _max = data.Count;
            _data = data;
        }

        //View actions
        public void ToFirst()
        {
            GetComponent<InfiniteScroll>().Restart(Vector2.up);
        }


        public void OnPostSetupItems()
        {
            var scroller = GetComponent<InfiniteScroll>();
            scroller.onUpdateItem.AddListener(OnUpdateItem);


            // In case the common app treat things differently, modify transform.parent back!                    
            transform.parent.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;
            // In the case of the group page, set the height of the content as following
            var rect = GetComponent<RectTransform>();
            var sizeDelta = rect.sizeDelta;
            // Content height is ItemScale times _max at the time this runs, e.g. 30 items at 120
            // gives 3600.
            sizeDelta.y = scroller.ItemScale * _max;
            rect.sizeDelta = sizeDelta;
        }

        public void OnUpdateItem(int index, GameObject obj)
        {
            // The scroller can request indexes outside the data; those items are hidden instead of
            // indexing _data.
            if (index < 0 || index >= _max)
            {
                obj.SetActive(false);
            }
            else
            {
                obj.SetActive(true);
                obj.GetComponent<GroupListEntry>().SetData(_data[index]);
            }
        }
    }
}
