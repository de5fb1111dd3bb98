// Stand-in for InfiniteScroll, the recycling list of a uGUI scroll view (an asset outside Unity), and its IInfiniteScrollSetup;
// only the members the game calls. Nothing scrolls or clips here, so the list shows every row its setup components have data
// for, one item a row, made from itemPrefab as children named by their index: it hands the items the indices 0, 1, 2 ...
// through onUpdateItem (each setup component listens to it from OnPostSetupItems) and stops at the first item they hide, as
// they hide the original's recycled items whose index is past their data; that item and any after it are removed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public interface IInfiniteScrollSetup
{
    // Once, when the list starts: a setup component listens to onUpdateItem and sets the content's height.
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

    private const int MaxItems = 10000;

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

    // Hands the items their indices, making items while the setup components show them.
    private void UpdateItems()
    {
        if (itemPrefab == null)
        {
            return;
        }
        for (var index = 0; index < MaxItems; index++)
        {
            if (index == _items.Count)
            {
                _items.Add(MakeItem(index));
            }
            var item = _items[index];
            onUpdateItem.Invoke(index, item);
            if (!item.activeSelf)
            {
                for (var i = _items.Count - 1; i >= index; i--)
                {
                    DestroyImmediate(_items[i]);
                    _items.RemoveAt(i);
                }
                return;
            }
        }
        Debug.LogWarning("InfiniteScroll '" + name + "': more than " + MaxItems + " rows, the rest are not shown");
    }

    private GameObject MakeItem(int index)
    {
        var item = Instantiate(itemPrefab);
        item.transform.SetParent(transform, false);
        item.name = index.ToString();
        var rect = item.GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.anchoredPosition = new Vector2(0f, -ItemScale * index);
        }
        item.SetActive(true);
        return item;
    }
}
