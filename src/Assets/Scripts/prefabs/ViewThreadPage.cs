/*
 * Shows every post of one thread as chat bubbles and handles writing a reply. Init fills a post
 * pool, created on the first call and static so it is shared by all instances, marking it first
 * and trimming it after adding one bubble for each post. Each bubble is marked as own depending on
 * whether the reply role is the user or the group. Sending a reply re-runs Init with the thread
 * data the server returns.
 */
using System.Collections.Generic;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.messaging;
using drataVio.models.profiles;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

namespace prefabs {
  public class ViewThreadPage : MonoBehaviour {

    /// <summary>
    /// A post is own only if its writer is the current user, or, for the group selector, the
    /// current user's group.
    /// </summary>
    static ProfileSelector<bool> isOwnUserSelector = new ProfileSelector<bool>()
      .Admin(a => false)
      .Group(g => false)
      .User(u => u.IsMyUser());
    static ProfileSelector<bool> isOwnGroupSelector = new ProfileSelector<bool>()
      .Admin(a => false)
      .Group(g => g.IsMyGroup())
      .User(u => false);

    public Logo userIcon;
    public ThreadPost otherPostPrefab;
    public GameObject postList;
    public GameObject replyField;
    public InputField replyInput;
    public Button replyButton;
    public GameObject replyButtonDisable;

    Thread _thread;
    string _replyAs;

    static GOPool<ThreadPost> otherPostPool = null;


    public void Init(Thread thread, List<Post> posts, string replyAs) {
      if (otherPostPool == null) {
        otherPostPool = otherPostPrefab.Create();
      }

      _thread = thread;
      _replyAs = replyAs;

      userIcon.SetData(Models.user, true);
      // Admin threads take no replies, so the reply field is hidden for them.
      replyField.SetActive(!(thread.writer is IAdminProfile));

      otherPostPool.Mark();

      // Any role other than "user" is treated as replying as the group.
      var isOwnSelector = _replyAs == "user" ? isOwnUserSelector : isOwnGroupSelector;
      foreach (var post in posts) {
        otherPostPool.AddTo(postList)
          .Init(post, isOwnSelector.Select(post.writer));
      }
      otherPostPool.Trim();

      replyInput.text = string.Empty;
      // Clearing the input and updating the button disables replying until text is entered.
      OnReplyValueChanged();
    }

    public void OnReplyValueChanged() {
      var canShowButton = !string.IsNullOrEmpty(replyInput.text);

      replyButton.interactable = canShowButton;
      replyButtonDisable.SetActive(!canShowButton);
    }

    public void SendReply() {
      var message = replyInput.text;

      // An empty input sends nothing.
      if (!string.IsNullOrEmpty(message)) {
        new SendReply(_thread, message, _replyAs)
          .Run((SendReply.Result result) => Init(_thread, result.thread, _replyAs));
      }
    }


  }
}
