/*
 * One row of the group search list. SetData copies a search result's tag, name, boss, member count
 * against MAX_MEMBERS, score and logo into the row, and keeps its group ID for ShowGroup to open
 * that group's profile.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.models.profiles;
using drataVio.core.actions;
using drataVio.models;

namespace prefabs
{
    public class GroupListEntry : MonoBehaviour
    {
        public Logo logo;
        public Text  groupTag;
        public Text  groupName;
        public Text  groupBoss;
        public Text  groupMembers;
        public Text groupScore;

        private int _groupID;

        //Must initialized by outside father.
        public void SetData(SearchGroup.GroupInfo group)
        {
            _groupID                = group.groupID;
            groupTag.text           = group.tag;
            groupName.text          = group.name;
            groupBoss.text          = Models.i18n.Get("groupListBoss", new object[] { "boss", group.bossName });
            groupMembers.text       = Models.i18n.Get("groupListMembers", new object[] { "members", group.numMembers, "maxMembers", Group.MAX_MEMBERS });
            // The score is shown divided by 100, with digit grouping and no decimals.
            groupScore.text         = (group.score / 100).ToString("N0");
            logo.SetData(group, true);
        }

        public void ShowGroup()
        {
            GroupHelpers.DisplayProfile(_groupID);
        }
    }
}
