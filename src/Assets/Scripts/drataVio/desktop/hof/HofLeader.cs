/*
 * Fills one leader slot of a ranking page from a ranked profile. HofPage calls a profile's Accept
 * with this view, and the profile's kind picks the matching Visit overload. User and group
 * rankings write score, name, logo and a middle line, plus a bottom line when textBottom is
 * assigned. NPC and admin profiles change nothing, so the slot keeps what it showed before.
 */
using UnityEngine;
using UnityEngine.UI;

using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.profiles;

namespace prefabs {
	public class HofLeader : MonoBehaviour, IProfileView {
		public Logo logo;
		public Text textTop, textMiddle, textBottom;
		public Text textReward, textScore;

		public void SetReward(int reward) {
			textReward.text = reward.ToString("N0");
		}

		public void Visit(IUserProfile profile)
        {
            GetRanking.UserRankProfile userProfile = profile as GetRanking.UserRankProfile;

            textScore.text = userProfile.score.ToString("N0");
            textTop.text = userProfile.name;

            logo.SetData(userProfile, true);
			logo.gameObject.SetActive (true);

			// The rank number becomes part of the translation key, so rank 3 reads the key
			// "rank_3".
			textMiddle.text = Models.i18n.Get("rank_" + userProfile.rank);

			if (textBottom != null) {
				textBottom.text = UserHelpers.GroupText(profile);
			}
		}

		public void Visit(IGroupProfile profile)
        {
            GetRanking.GroupRankProfile groupProfile = profile as GetRanking.GroupRankProfile;

            textScore.text = groupProfile.score.ToString("N0");
			logo.gameObject.SetActive(true);

			// A groupID of 0 stands for the no-group entry: the logo switched on above is hidden
			// again, and a translated placeholder replaces the name and founder.
			if (groupProfile.groupID != 0)
            {
				logo.SetData(groupProfile, true);

				textTop.text = groupProfile.name;
				textMiddle.text = string.Format("{0}: {1}", Models.i18n.Get("founder"), groupProfile.bossName);
			}
            else
            {
				logo.gameObject.SetActive(false);

				textTop.text = Models.i18n.Get("ranking.noGroup");
				textMiddle.text = string.Empty;
			}

            if (textBottom != null)
            {
				textBottom.text = string.Format("{0}: {1}/{2}", Models.i18n.Get("groupMembers"), groupProfile.numMembers, Group.MAX_MEMBERS);
			}
		}

		public void Visit(INpcProfile profile) {
		}

		public void Visit(IAdminProfile profile) {
		}
	}
}
