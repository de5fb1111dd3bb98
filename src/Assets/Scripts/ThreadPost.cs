/*
 * Fills one chat bubble of a message thread with the post text and a header line of writer name
 * plus local date and time. Init stores the post, sets the text and bubble alignment, and passes
 * this view to the writer profile's Accept. The Visit overloads, one for each profile kind, set
 * the writer icon and header text from the stored post. Own posts are right aligned and others
 * left aligned.
 */
using System;
using System.Linq;
using drataVio.models.messaging;
using UnityEngine;
using UnityEngine.UI;
using drataVio.models;
using drataVio.models.profiles;

public class ThreadPost : MonoBehaviour, IProfileView {

  public prefabs.Logo writerIcon;
  public Text message;
  public Text nameAndDate;

  public LayoutGroup threadPost;
  public LayoutGroup messageContainer;

  Post _post;

  public void Init(Post post, bool isOwn) {
    _post = post;

    message.text = _post.message;
    _post.writer
      .Accept(this);

    // info from: http://answers.unity3d.com/questions/1073053/left-or-right-align-chat-bubble-content-and-tail.html
    threadPost.childAlignment = isOwn ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
    // For own posts the message container becomes the first child and for others the second, so
    // the bubble sits on the opposite side of its sibling.
    messageContainer.transform.SetSiblingIndex(isOwn ? 0 : 1);
    messageContainer.childAlignment = isOwn ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
  }

  public void Visit(IUserProfile profile) {
    writerIcon.SetData(profile, profile.userID > 0);
    // The same local time is formatted twice, once as a short date and once as a short time.
    nameAndDate.text = string.Format("{0}, {1:d}, {1:t}"
      , profile.name, _post.dt.ToLocalTime());
  }
  public void Visit(INpcProfile profile) {
    // Posts written by NPC profiles cannot be shown here.
    throw new NotSupportedException();
  }
  public void Visit(IGroupProfile profile) {
    writerIcon.SetData(profile, profile.groupID > 0);
    // For group posts the header names the user who wrote on behalf of the group, filled into a
    // localized template.
    var writer = Models.i18n.Get("messaging.userWriterForGroup", "username",
      _post.userWriter.name, "groupname", profile.GroupText());
    nameAndDate.text = string.Format("{0}, {1:d}, {1:t}",
      writer, _post.dt.ToLocalTime());
  }
  public void Visit(IAdminProfile profile) {
    writerIcon.SetData(profile, true);
    nameAndDate.text = string.Format("{0}, {1:d}, {1:t}"
      , Models.i18n.Get("admin"), _post.dt.ToLocalTime());
  }
}
