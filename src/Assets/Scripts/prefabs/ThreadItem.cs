/*
 * Renders one row of a message thread list and handles its actions. Init stores the thread and the
 * reading role, then fills the writer icon, read color, participant summary, message preview, date
 * and ignore controls. Ignore and Unignore send a request and update the buttons and dimming in
 * its result callback. ShowThread loads the thread's posts and opens the shared thread view with
 * them.
 */
using System;
using System.Linq;
using System.Text;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.messaging;
using drataVio.models.profiles;
using scene;
using scene.audio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace prefabs {
  public class ThreadItem : MonoBehaviour {

    public Logo writerIcon;
    public Text writerName;
    public Text participantCount;
    public Text participantList;
    public Text messageStub;
    public Text messageDate;
    public Button ignoreThread;
    public Button unignoreThread;
    public CanvasGroup ignoredIndicator;

    /// <summary>
    /// Maps each profile kind to a display name: a localized admin label, the group text, or the
    /// user name.
    /// </summary>
    static readonly ProfileSelector<string> profileNameSelector
      = new ProfileSelector<string>()
        .Admin(a => Models.i18n.Get("admin"))
        .Group(g => g.GroupText())
        .User(u => u.name);

    Thread _thread;
    /// <summary>
    /// The role the thread is read as, passed on unchanged to the server actions and the thread
    /// view.
    /// </summary>
    string _readAs;

    public ViewThreadPage threadDisplay;

    static readonly Color unreadColor = new Color32(90, 177, 122, 255);
    static readonly Color readColor = new Color32(171, 171, 171, 255);

    public void Init(Thread thread, string readAs) {
      _thread = thread;
      _readAs = readAs;

      writerIcon.SetData(_thread.writer, true);
      SetStatus(_thread.status);

      SetParticipants(_thread.participants);
      messageStub.text = _thread.message;
      messageDate.text = GetMessageDateTime(_thread.dt);

      SetIgnoreStates(_thread);
    }

    private static string GetMessageDateTime(DateTime dt) {
      var localDt = dt.ToLocalTime();
      // Today's messages show only their time; older ones show only their date.
      return localDt.Date == DateTime.Today
        ? string.Format("{0:t}", localDt) : string.Format("{0:d}", localDt);
    }

    void SetStatus(string status) {
      if (status == "unread") {
        MarkUnread();
      } else {
        MarkRead();
      }
    }

    void SetParticipants(IProfile[] participants) {
      participantList.text = string.Empty;
      // With no participants the writer's name is shown in italics instead.
      if (participants.Length == 0) {
        writerName.text = profileNameSelector
          .Select(_thread.writer)
          .Italic();
        participantCount.text = string.Empty;
        return;
      }

      if (participants.Length == 1) {
        writerName.text = profileNameSelector.Select(participants[0]);
        participantCount.text = string.Empty;
        return;
      }

      writerName.text = profileNameSelector.Select(participants[0]);
      // With more than one participant the count excludes the first, e.g. four participants give "
      // and 3 others", and the full list bolds the first name.
      participantCount.text = " and " + (participants.Length - 1).ToString("N0") + " others";

      var builder = new StringBuilder(profileNameSelector.Select(participants[0]).Bold());
      for (var i = 1; i < participants.Length; ++i) {
        builder.Append(", ").Append(profileNameSelector.Select(participants[i]));
      }
      participantList.text = builder.ToString();
    }

    void SetIgnoreStates(Thread thread) {
      var isIgnored = thread.status == "ignored";
      // Admin threads never show either ignore button.
      var isAdmin = thread.writer is IAdminProfile;

      ignoreThread.SetActive(!isAdmin && !isIgnored);
      unignoreThread.SetActive(!isAdmin && isIgnored);

      // Ignored threads are dimmed to 35% opacity.
      ignoredIndicator.alpha = isIgnored ? 0.35f : 1;
    }

    public void MarkUnread() {
      writerName.color = unreadColor;
    }

    public void MarkRead() {
      writerName.color = readColor;
    }

    public void Ignore() {
      Sound.BUTTON.Play();
      new IgnoreThread(_thread.threadID, _readAs, true)
        .Run((DefaultResult result) => {
          ignoreThread.SetActive(false);
          unignoreThread.SetActive(true);
          ignoredIndicator.alpha = 0.35f;
        });
    }

    public void Unignore() {
      Sound.BUTTON.Play();
      new IgnoreThread(_thread.threadID, _readAs, false)
        .Run((DefaultResult result) => {
          ignoreThread.SetActive(true);
          unignoreThread.SetActive(false);
          ignoredIndicator.alpha = 1;
        });
    }

    public void ShowThread() {
      new GetThread(_thread.threadID, _readAs)
        .Run((GetThread.Result result) => {
          threadDisplay.Init(_thread, result.thread, _readAs);
          threadDisplay.SetActive(true);
        });
    }

  }
}
