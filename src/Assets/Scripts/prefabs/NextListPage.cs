/*
 * Lists the town's queue entries as pooled NextListItem rows and rebuilds them whenever the town
 * model reports a change. Rows are taken from a pool made once in Awake, marked before a rebuild
 * and trimmed after it. The change handler is attached in OnEnable and removed in OnDisable, so a
 * hidden page does not rebuild.
 */
using drataVio;
using drataVio.core;
using drataVio.models;
using drataVio.tutorial;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs {
  public class NextListPage : Page {

    public NextListItem itemPrefab;
    public LayoutGroup itemContainer;

    GOPool<NextListItem> _nextListItemPool;

    void Awake() {
      _nextListItemPool = itemPrefab.Create();
    }

    // refreshed via EVENT
    void OnEnable() {
      // The tutorial step for this page is queued and shown each time the page is enabled.
      UiController.overlay.feedback.AddTutorialStep(Tutorial.NextlistStep()).Show();
      Town.Changed += OnTownChanged;
    }

    void OnDisable() {
      Town.Changed -= OnTownChanged;
    }

    void OnTownChanged(object sender, ChangedArgs<Town> args) {
      Refresh();
    }

    void Refresh() {
      _nextListItemPool.Mark();
      foreach (var entry in Models.town.next.Values) {
        _nextListItemPool.AddTo(itemContainer).SetData(entry);
      }
      _nextListItemPool.Trim();

      // The container's scroll height is fitted to the current queue entries.
      itemContainer.UpdateScrollableHeight(Models.town.next);
    }

    public override string GetTitle() {
      return Models.i18n.Get("nextList");
    }

  }
}
