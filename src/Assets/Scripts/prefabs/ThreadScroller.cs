/*
 * Feeds message threads to an InfiniteScroll that recycles a limited set of ThreadItem rows.
 * SetData stores the threads and list type and sets the item count to the thread count. When the
 * scroll has set up its items, the content height is set to item size times that count and row
 * updates are routed to OnUpdateItem. OnUpdateItem fills a recycled row from the thread at its
 * index or hides it when the index is out of range.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using drataVio.models.messaging;
using UnityEngine.Events;

namespace prefabs {

  [RequireComponent(typeof(InfiniteScroll))]
  public class ThreadScroller : MonoBehaviour,
    IInfiniteScrollSetup {

    [SerializeField]
    [Range(1, 99)]
    int _max = 30;

    List<Thread> _data;
    string _listType;


    public void SetData(List<Thread> data, string listType) {
      // The inspector value is replaced by the real thread count.
      _max = data.Count;

      _data = data;
      _listType = listType;
    }

    public void ToFirst() {
      var infiniteScroll = GetComponent<InfiniteScroll>();
      infiniteScroll.Restart(Vector2.up);
    }

    public void OnPostSetupItems() {
      var infiniteScroll = GetComponent<InfiniteScroll>();
      infiniteScroll.onUpdateItem.AddListener(OnUpdateItem);

      // setup scroller
      var scroller = transform.parent
        .GetComponent<ScrollRect>();
      // Clamped movement stops scrolling past the first and last thread.
      scroller.movementType = ScrollRect.MovementType.Clamped;

      // add additional space
      var rectTransform = GetComponent<RectTransform>();
      var sizeDelta = rectTransform.sizeDelta;

      // Content height covers every thread, e.g. 12 threads with an item size of 80 give 960.
      sizeDelta.y = infiniteScroll.ItemScale * _max;
      rectTransform.sizeDelta = sizeDelta;
    }

    public void OnUpdateItem(int index, GameObject obj) {
      // Recycled rows can be asked for indexes before the first or after the last thread; those
      // rows are hidden.
      if (index < 0 || index >= _max) {
        obj.SetActive(false);
        return;
      }

      obj.SetActive(true);
      obj.GetComponent<ThreadItem>()
        .Init(_data[index], _listType);
    }

  }
}
