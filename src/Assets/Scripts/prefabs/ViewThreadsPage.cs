/*
 * A tab listing the message threads of one type, reloading them from the server. Refresh hides the
 * thread view and the scroller, shows a loading hint, fetches the threads, hands them to the
 * scroller and scrolls to the top when there are any. A refresh is triggered by the UI's
 * initialized event and by closing a thread view.
 */
using System.Collections.Generic;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.messaging;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace prefabs {
  public class ViewThreadsPage : TabPage {

    public string type;

    public ThreadScroller threadScroller;

    public GameObject threadList;
    public GameObject loadingHint;

    public ViewThreadPage threadDisplay;

    public override string GetTitle() {
      return Models.i18n.Get("messages.threads." + type + ".title");
    }

    public override bool IsEnabled() {
      if (type == "group") {
        // The group tab is available only to users in a group with the right to write mail.
        return Models.user.hasGroup && Models.group.HasUserRight(Group.Rights.WRITE_MAIL);
      }
      return true;
    }


    void OnEnable() {
      // The handler is attached on each enable, so every later initialized event triggers a
      // reload.
      scene.ui.UiController.InitializedEvent += () => Refresh();
    }

    public void Init(List<Thread> threads) {
      // The list is shown only when there is at least one thread.
      threadList.SetActive(threads.Count > 0);
      threadScroller.SetData(threads, type);
    }

    public void CloseThreadViewPage() {
      Refresh();
    }

    private void Refresh() {
      threadDisplay.SetActive(false);
      threadScroller.SetActive(false);
      loadingHint.SetActive(true);

      new GetThreads(type)
        .Run((GetThreads.Result result) => {
          Init(result.threads);
          if (result.threads.Count > 0) {
            threadScroller.ToFirst();
          }

          loadingHint.SetActive(false);
          threadScroller.SetActive(true);
        });
    }

  }
}
