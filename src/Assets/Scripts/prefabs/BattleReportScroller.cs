/*
 * Feeds a list of battle entries to InfiniteScroll, one BattleEntry per item. SetData stores the
 * list and its count. OnPostSetupItems registers the update callback, makes the parent ScrollRect
 * elastic and sizes the content. Refresh restarts the scroll at its current position.
 */
using System.Collections.Generic;
using drataVio.core.actions;
using UnityEngine;

namespace prefabs
{
    [RequireComponent(typeof(InfiniteScroll))]
    public class BattleReportScroller : MonoBehaviour, IInfiniteScrollSetup
    {
        private List<GetBattles.BattleEntry> _data;
        /// <summary>
        /// Row count. The serialized default of 30 applies only until SetData replaces it with the
        /// list size, which is not limited by the Range attribute.
        /// </summary>
        [Range(1, 99)]
        [SerializeField]
        private int _max = 30;

        public void SetData(List<GetBattles.BattleEntry> data)
        {
            _max = data.Count;
            _data = data;
        }

        public List<GetBattles.BattleEntry> GetData()
        {
            return _data;
        }

        public void Refresh()
        {
            // Restarting at the parent ScrollRect's current normalized position keeps the user's
            // place instead of jumping to an end.
            Vector2 normalizedPos = transform.parent.GetComponent<UnityEngine.UI.ScrollRect>().normalizedPosition;
            GetComponent<InfiniteScroll>().Restart(normalizedPos);
        }

        public void OnPostSetupItems()
        {
            InfiniteScroll infiniteScroll = GetComponent<InfiniteScroll>();
            infiniteScroll.onUpdateItem.AddListener(OnUpdateItem);

            transform.parent.GetComponent<UnityEngine.UI.ScrollRect>().movementType = UnityEngine.UI.ScrollRect.MovementType.Elastic;

            var rectTransform = GetComponent<RectTransform>();
            var size = rectTransform.sizeDelta;

            // Content height is item height times row count. E.g. ItemScale 120 and 12 entries
            // give a height of 1440.
            size.y = infiniteScroll.ItemScale * _max;

            rectTransform.sizeDelta = size;
        }

        public void OnUpdateItem(int index, GameObject obj)
        {
            // Indices outside 0 to _max - 1 hide the object instead of indexing the list.
            if (index < 0 || index >= _max)
            {
                obj.SetActive(false);
                return;
            }

            obj.SetActive(true);
            obj.GetComponent<BattleEntry>().SetData(_data[index]);
        }
    }
}
