/*
 * Fills one row of a group's member list, for either a member or an applicant. Each public Init
 * overload stores the profile, builds the click action for the row's action button and a localized
 * rank label, then hands off to the private Init. The private Init sets the name, rank icon,
 * avatar, status icon and button visibility. The status index passed along (0 online, 1 offline, 2
 * applicant) picks the status sprite and decides which rules govern the action button. ShowProfile
 * opens the profile stored by whichever Init ran last.
 */
using drataVio.models.profiles;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using drataVio.models;
using drataVio.core.actions;

using Group = drataVio.models.Group;

public class GroupMember : MonoBehaviour
{
    public Image rankIcon;
    public prefabs.Logo userIcon;
    public Image memberStatus;
    public Text memberName;
    public Text memberRank;
    public Button memberAction;
    public Image memberActionIcon;
    public Sprite editIcon;
    public Sprite viewIcon;

    /// <summary>
    /// Signature for the callback a member row calls when its action button is pressed; it receives
    /// that row's member.
    /// </summary>
    public delegate void ShowMemberEditorDelegate(Group.Member member);

    /// <summary>
    /// Holds a Group.Member or a Group.Applicant, depending on which public Init was called;
    /// ShowProfile and the applicant dialogs read it.
    /// </summary>
    IUserProfile _model;

    public void Init(IGroupProfileable group, Group.Member member, ShowMemberEditorDelegate showMemberEditorDelegate = null)
    {
        _model = member;
        // The callback is built even when no delegate is given, so on the player's own group the
        // button is still shown, and pressing it then does nothing.
        var actionCallback = new UnityAction(() =>
            {
                if (showMemberEditorDelegate != null)
                {
                    showMemberEditorDelegate(member);
                }
            });

        // The localization key is "group.rank." followed by the member's groupRank value.
        var rankText = Models.i18n.Get(string.Format("group.rank.{0}", member.groupRank));
        // Online members get status 0 and offline members get status 1.
        this.Init(group, _model, rankText, member.online ? 0 : 1, actionCallback);
    }

    public void Init(Group group, Group.Applicant applicant)
    {
        _model = applicant;
        UnityAction actionCallback;
        // In a full group the applicant can only be rejected. Below MAX_MEMBERS the dialog offers
        // accept and reject, unless the group is in a group war, in which case it only shows an
        // error message.
        if (group.numMembers < Group.MAX_MEMBERS)
        {
            if (group.groupWar != null)
            {
                actionCallback = new UnityAction(() =>
                    {
                        Dialog.Show(Models.i18n.Get("group.application.title", new object[] { "name", _model.name }),
                                Models.i18n.Get("group.application.error.groupWar", new object[] { "name", _model.name }));
                    });
            }
            else
            {
                actionCallback = new UnityAction(() =>
                    {
                        Dialog.Show(Models.i18n.Get("group.application.title", new object[] { "name", _model.name }), applicant.message,
                                Models.i18n.Get("group.applicant.accept"), dialog =>
                                {
                                    // Each choice runs its action for the applicant's user ID and
                                    // then slides the dialog out.
                                    new AddMember(_model.userID).Run();
                                    dialog.SlideOut();
                                },
                                Models.i18n.Get("group.applicant.reject"), dialog =>
                                {
                                    new RejectApplication(_model.userID).Run();
                                    dialog.SlideOut();
                                });
                    });
            }
        }
        else
        {
            actionCallback = new UnityAction(() =>
                {
                    Dialog.Show(Models.i18n.Get("group.application.title", new object[] { "name", _model.name }), applicant.message,
                            Models.i18n.Get("group.applicant.reject"), dialog =>
                            {
                                new RejectApplication(_model.userID).Run();
                                dialog.SlideOut();
                            });
                });
        }
        var rankText = Models.i18n.Get("group.applicant");
        // Status 2 marks an applicant row; it selects index 2 of the status icons and the
        // edit-rights rule for the button.
        this.Init(group, _model, rankText, 2, actionCallback);
    }

    void Init(IGroupProfileable group, IUserProfile model, string rankText, int status, UnityAction actionCallback)
    {
        memberName.text = model.name;
        memberRank.text = rankText;
        rankIcon.sprite = Models.con.GetRankSprite(model.rank);
        userIcon.SetData(model, true);

        // The status icon is shown only on rows of the player's own group.
        var isMyGroup = GroupHelpers.IsMyGroup(group);
        if (isMyGroup)
        {
            memberStatus.gameObject.SetActive(true);
            memberStatus.sprite = Models.con.groupMemberStatusIcons[status];
        }
        else
        {
            memberStatus.gameObject.SetActive(false);
        }

        var hasEditRights = isMyGroup && Models.group.HasUserRight(Group.Rights.EDIT_MEMBER);
        // For member rows, the button shows in the player's own group whenever a callback exists,
        // with the edit icon on the player's own row or with member edit rights, and the view icon
        // otherwise. Applicant rows need member edit rights in the player's own group.
        if (status <= 1)
        {
            memberAction.gameObject.SetActive(isMyGroup && actionCallback != null);            
            memberActionIcon.sprite = UserHelpers.IsMyUser(model) || hasEditRights ? editIcon : viewIcon;
        }
        else
        {
            memberAction.gameObject.SetActive(hasEditRights && actionCallback != null);
            memberActionIcon.sprite = editIcon;
        }

        var buttonComponent = memberAction.GetComponent<Button>();
        // Clearing old listeners keeps a reused row from also firing the callback of a previous
        // member or applicant.
        buttonComponent.onClick.RemoveAllListeners();
        if (actionCallback != null)
        {
            buttonComponent.onClick.AddListener(actionCallback);
        }
    }

    public void ShowProfile()
    {
        UserHelpers.DisplayProfile(_model);
    }
}
