/*
 * Base for shop pages; subclasses build their items into itemContainer from itemPrefab in Init.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.core;
using drataVio.models;
using drataVio.models.types;

public abstract class AShopPage : MonoBehaviour {
    public GameObject itemPrefab;
    public LayoutGroup itemContainer;

    public abstract void Init();
}
