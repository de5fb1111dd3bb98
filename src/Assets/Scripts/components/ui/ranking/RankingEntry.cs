/*
 * Ranking list entry that renders a profile through the IProfileView visitor. User profiles show
 * position, score, name, logo, rank and group text. Group profiles show position, score, name,
 * founder and member count. NPC and admin visits leave the entry as it was.
 */
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.profiles;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
	public class RankingEntry : MonoBehaviour, IProfileView
	{
		public Text _textPosition = null;
		public Logo _logo = null;
		public Image _imgPosition = null;
		public Image _imgRank = null;
		public Text _textTop = null;
		public Text _textMiddle = null;
		public Text _textBottom = null;
		public Text _textScore = null;

		public Sprite[] _positionSprites = null;

		public void SetPosition(int position)
		{
			// Positions 1 to 3 use the sprites at indices 0 to 2. Any other position, including
			// the '-' shown for 0 or less, uses index 3, so the array needs at least four sprites,
			// e.g. 57 maps to index 3.
			_textPosition.text = position <= 0 ? "-" : position.ToString();

			if (position >= 1 && position <= 3) {
				_imgPosition.sprite = _positionSprites[position - 1];
			} else {
				_imgPosition.sprite = _positionSprites[3];
			}
		}

		public void Visit(IUserProfile profile)
		{
			// Requires the profile to be a GetRanking.UserRankProfile. The bottom text field is
			// optional.
			GetRanking.UserRankProfile typedProfile = profile as GetRanking.UserRankProfile;

			SetPosition(typedProfile.position);
			_textScore.text = typedProfile.score.ToString("N0");

			_textTop.text = typedProfile.name;
			_logo.SetData(typedProfile);
			_logo.gameObject.SetActive(true);

			_textMiddle.text = Models.i18n.Get("rank_" + typedProfile.rank);
			_imgRank.gameObject.SetActive(true);
			_imgRank.sprite = Models.con.GetRankSprite(typedProfile.rank);

			if (_textBottom) {
				_textBottom.text = UserHelpers.GroupText(profile);
			}
		}

		public void Visit(INpcProfile profile)
		{
		}

		public void Visit(IGroupProfile profile)
		{
			GetRanking.GroupRankProfile groupProfile = profile as GetRanking.GroupRankProfile;

			SetPosition(groupProfile.position);

			_textScore.text = groupProfile.score.ToString("N0");

			_logo.gameObject.SetActive(true);

			// groupID 0 is the row for players without a group: the logo is hidden, the title is a
			// placeholder and the middle line is empty.
			if (groupProfile.groupID != 0) {
				_logo.SetData(groupProfile);
				_textTop.text = groupProfile.name;
				_textMiddle.text = string.Format("{0}: {1}", Models.i18n.Get("founder"), groupProfile.bossName);
			} else {
				_logo.gameObject.SetActive(false);
				_textTop.text = Models.i18n.Get("ranking.noGroup");
				_textMiddle.text = string.Empty;
			}

			_imgRank.gameObject.SetActive(false);

			if (_textBottom != null) {
				_textBottom.text = string.Format("{0}: {1}/{2}",
					Models.i18n.Get("groupMembers"),
					groupProfile.numMembers,
					Group.MAX_MEMBERS
				);
			}
		}

		public void Visit(IAdminProfile profile)
		{
		}
	}
}
