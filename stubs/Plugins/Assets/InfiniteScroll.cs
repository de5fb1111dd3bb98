// Stand-in for InfiniteScroll, the recycling list of a uGUI scroll view (an asset outside Unity), and its IInfiniteScrollSetup;
// only the members the game calls. Nothing scrolls or clips here, so the list shows every row its content is long enough to
// hold: the setup components set the content's height (ItemScale times their row count) in OnPostSetupItems, and the list has
// one item per row, made from itemPrefab as children named by their index. Each item is handed its index through onUpdateItem
// (the setup components listen to it); one whose index is past their data they hide, as with the original's recycled items.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public interface IInfiniteScrollSetup
{
    // Once, after the list has made its items: a setup component listens to onUpdateItem and sets the content's height.
    void OnPostSetupItems();

    void OnUpdateItem(int index, GameObject obj);
}

[RequireComponent(typeof(RectTransform))]
public class InfiniteScroll : MonoBehaviour
{
    [Serializable]
    public class OnItemPositionChange : UnityEvent<int, GameObject>
    {
    }

    // The item the rows are made of; deactivated itself when the list starts, as in the original.
    public GameObject itemPrefab;

    // A row's height when the item has no height of its own.
    public float itemScale = 100f;

    public OnItemPositionChange onUpdateItem = new OnItemPositionChange();

    private readonly List<GameObject> _items = new List<GameObject>();
    private bool _started;

    // A row's height: the item's own height, else itemScale.
    public float ItemScale
    {
        get
        {
            var rect = itemPrefab != null ? itemPrefab.GetComponent<RectTransform>() : null;
            return rect != null && rect.sizeDelta.y > 0f ? rect.sizeDelta.y : itemScale;
        }
    }

    void Start()
    {
        if (itemPrefab != null)
        {
            itemPrefab.SetActive(false);
        }
        MakeItems();
        foreach (var setup in SetupComponents())
        {
            setup.OnPostSetupItems();
        }
        _started = true;
        UpdateItems();
    }

    // Scrolls to the normalized position (Vector2.up is the top) and hands every item its index again, for new data.
    public void Restart(Vector2 normalizedPosition)
    {
        var scrollRect = GetComponentInParent<ScrollRect>();
        if (scrollRect != null)
        {
            scrollRect.normalizedPosition = normalizedPosition;
        }
        if (_started)
        {
            UpdateItems();
        }
    }

    private List<IInfiniteScrollSetup> SetupComponents()
    {
        var result = new List<IInfiniteScrollSetup>();
        foreach (var component in GetComponents<MonoBehaviour>())
        {
            var setup = component as IInfiniteScrollSetup;
            if (setup != null)
            {
                result.Add(setup);
            }
        }
        return result;
    }

    // The rows the content holds: its height over a row's height.
    private int RowCount()
    {
        var rect = GetComponent<RectTransform>();
        var scale = ItemScale;
        if (rect == null || scale <= 0f)
        {
            return 0;
        }
        return Mathf.Max(0, Mathf.RoundToInt(rect.sizeDelta.y / scale));
    }

    private void MakeItems()
    {
        if (itemPrefab == null)
        {
            return;
        }
        var rows = RowCount();
        while (_items.Count < rows)
        {
            var index = _items.Count;
            var item = Instantiate(itemPrefab);
            item.transform.SetParent(transform, false);
            item.name = index.ToString();
            var rect = item.GetComponent<RectTransform>();
            if (rect != null)
            {
                rect.anchoredPosition = new Vector2(0f, -ItemScale * index);
            }
            item.SetActive(true);
            _items.Add(item);
        }
    }

    private void UpdateItems()
    {
        MakeItems();
        for (var i = 0; i < _items.Count; i++)
        {
            onUpdateItem.Invoke(i, _items[i]);
        }
    }
}
