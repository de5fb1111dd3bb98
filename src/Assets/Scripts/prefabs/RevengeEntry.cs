/*
 * Row view for a battle that can still be avenged. It renders the opponent and end time as a
 * battle report row does, but with no state icon or button styling. The opponent is drawn through
 * a visitor that accepts only user profiles; NPC, group and admin opponents throw. Clicking
 * fetches the revenge opponent for this battle and opens the revenge details window with the
 * result.
 */
using System;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.profiles;
using scene;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace prefabs
{
    public class RevengeEntry : UIBehaviour, IProfileView
    {
        /// <summary>
        /// Reads the stored entry, so it is only usable after SetData.
        /// </summary>
        public int battleID
        {
            get
            {
                return _battleEntry.battleID;
            }
        }

        public Color winColor;
        public Color loseColor;
        public Color activeColor;

        public Logo opponentLogo;
        public Image opponentRankIcon;
        public Text opponentName;
        public Text opponentRankName;
        public Text opponentGroupName;
        public Text timeText;
        public Image stateButtonImage;
        public Text stateButtonText;

        public BattleReportsPage _page;

        private GetBattles.BattleEntry _battleEntry;

        public void SetData(GetBattles.BattleEntry battleEntry)
        {
            _battleEntry = battleEntry;
            RenderView();
        }

        private void RenderView()
        {
            // A non-user opponent throws here, before the time text is set.
            _battleEntry.opponent.Accept(this);

            DateTime dtEnd = _battleEntry.dtEnd.ToLocalTime();
            // Both the date check and the shown text use local time: "HH:mm" for today, otherwise
            // the date.
            if (dtEnd.Date == DateTime.Today)
            {
                timeText.text = dtEnd.ToString("HH:mm");
            } else
            {
                timeText.text = dtEnd.ToString("dd.MM.yyyy");
            }
        }

        public void Visit(IUserProfile profile)
        {
            opponentRankIcon.gameObject.SetActive(true);
            opponentRankName.gameObject.SetActive(true);
            opponentGroupName.gameObject.SetActive(true);

            opponentLogo.SetData(profile, true);
            opponentName.text   = profile.name;
            opponentRankIcon.sprite = UserHelpers.RankIcon(profile);
            opponentRankName.text   = UserHelpers.RankText(profile);
            opponentGroupName.text  = UserHelpers.GroupText(profile);
        }

        public void Visit(INpcProfile profile)
        {
            // Every profile kind other than a user ends in this exception.
            throw new NotSupportedException("only users can be target of a revenge!");
        }

        public void Visit(IGroupProfile profile)
        {
            throw new NotSupportedException("only users can be target of a revenge!");
        }

        public void Visit(IAdminProfile profile)
        {
            throw new NotSupportedException("only users can be target of a revenge!");
        }

        public void OnButtonClicked()
        {
            // The details window is opened only from the response callback, once the revenge data
            // has arrived.
            new GetRevengeOpponent(_battleEntry.battleID)
            .Run(result =>
            {
                Window.Show<RevengeDetailsPage>("revengeDetails", p =>
                {
                    p.UpdateData(result.revenge);
                });
            });
        }
    }
}
