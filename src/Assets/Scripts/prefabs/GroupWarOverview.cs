/*
 * Fills a summary panel for one finished group war. Init stores the war info and then fills each
 * section in turn from it: the time range, the scores and result images, both group headers, and
 * three highlighted players (best points, most kills, most actions). The player names are coloured
 * by side, using the own group's ID from Models.group as the reference.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.profiles;

namespace prefabs
{
    public class GroupWarOverview : MonoBehaviour
    {
        /// <summary>
        /// Victory and defeat sprites are assigned to the two sides as opposites, so exactly one
        /// side shows each.
        /// </summary>
        public Sprite victoryImage, defeatImage;
        public Color myColor, opponentColor;
        
        public Text time, duration;

        public Logo myLogo;
        public Text myName, myScore, myHof;
        public Image myResult;
        
        public Logo opponentLogo;
        public Text opponentName, opponentScore, opponentHof;
        public Image opponentResult;

        public Text bestScore;
        public Logo bestUser;
        public Logo bestGroup;
        public Text bestName;
        public Text bestRankName;
        public Image bestRankIcon;

        public Text killsScore;
        public Logo killsUser;
        public Logo killsGroup;
        public Text killsName;
        public Text killsRankName;
        public Image killsRankIcon;

        public Text activeScore;
        public Logo activeUser;
        public Logo activeGroup;
        public Text activeName;
        public Text activeRankName;
        public Image activeRankIcon;

        /// <summary>
        /// Shared by every Set method below, so Init must store it before any of them run.
        /// </summary>
        private GetGroupWarInfo.GroupWarInfo _groupWar;
        
        
        void Start()
        {
            // Name colours are fixed here; the player highlight names get the same two colours,
            // chosen per player.
            myName.color = myColor;
            opponentName.color = opponentColor;
        }
        
        public void Init(GetGroupWarInfo.GroupWarInfo groupWar)
        {
            _groupWar = groupWar;
            
            SetTimes();
            SetResults();
            SetGroupInfos();
            SetMVP();
            SetMostDangerous();
            SetMostActive();
        }

        private void SetTimes()
        {
            var dtStart = _groupWar.dtStart.ToLocalTime();
            // The end time is read through .Value, so this panel expects a war that has finished.
            var dtEnd = _groupWar.dtEnd.Value.ToLocalTime();

            if (dtStart.Date == dtEnd.Date)
            {
                // Same local day: the end appears as a short time only; otherwise both ends use
                // the natural date format.
                time.text = Utilities.GetNaturalTime(dtStart.ToLocalTime()) + " - " + dtEnd.ToString("t");
            }
            else
            {
                time.text = Utilities.GetNaturalTime(dtStart.ToLocalTime()) + " - " + Utilities.GetNaturalTime(dtEnd.ToLocalTime());
            }
            
            // The duration is end minus start, shown in parentheses beside the range.
            duration.text = "(" + Utilities.FormatTime((dtEnd - dtStart)) + ")";
        }
        
        private void SetResults()
        {
            myScore.text = _groupWar.points.ToString("N0");
            opponentScore.text = _groupWar.opponentPoints.ToString("N0");

            // The hall of fame points are passed to the localized text as the "points"
            // placeholder, formatted with group separators.
            myHof.text = Models.i18n.Get("groupWarHofPoints", "points", _groupWar.hofPoints.ToString("N0"));
            opponentHof.text = Models.i18n.Get("groupWarHofPoints", "points", _groupWar.opponentHofPoints.ToString("N0"));

            // The win is judged from the own group's side; the opponent always gets the other
            // sprite.
            if (_groupWar.IsVictory())
            {
                myResult.sprite = victoryImage;
                opponentResult.sprite = defeatImage;
            }
            else
            {
                myResult.sprite = defeatImage;
                opponentResult.sprite = victoryImage;
            }
        }
        
        private void SetGroupInfos()
        {
            // The own group comes from the global model, not from the war info, which only carries
            // the opponent.
            myName.text = Models.group.name;
            myLogo.SetData(Models.group);

            opponentName.text = _groupWar.opponent.name;
            opponentLogo.SetData(_groupWar.opponent);
        }
        
        private void SetMVP()
        {
            var stats = _groupWar.GetMVP();
            
            bestName.text = stats.profile.name;
            // A player counts as "mine" only when their group's ID equals the own group's ID;
            // everyone else gets the opponent colour.
            bestName.color = stats.profile.group.groupID == Models.group.groupID ? myColor : opponentColor;
            bestUser.SetData(stats.profile);
            bestGroup.SetData(stats.profile.group);
            bestRankIcon.sprite = Models.con.GetRankSprite(stats.profile.rank);
            // The rank text key is built from the rank value, so rank 3 looks up "rank_3".
            bestRankName.text = Models.i18n.Get("rank_" + stats.profile.rank);
            bestScore.text = stats.points.ToString("N0");
        }
        
        private void SetMostDangerous()
        {
            var stats = _groupWar.GetMostDangerous();
            
            killsName.text = stats.profile.name;
            killsName.color = stats.profile.group.groupID == Models.group.groupID ? myColor : opponentColor;
            killsUser.SetData(stats.profile);
            killsGroup.SetData(stats.profile.group);
            killsRankIcon.sprite = Models.con.GetRankSprite(stats.profile.rank);
            killsRankName.text = Models.i18n.Get("rank_" + stats.profile.rank);
            // This section shows kills, whereas the MVP section shows points and the active
            // section shows ops.
            killsScore.text = stats.killed.ToString("N0");
        }
        
        private void SetMostActive()
        {
            var stats = _groupWar.GetMostActive();
            
            activeName.text = stats.profile.name;
            activeName.color = stats.profile.group.groupID == Models.group.groupID ? myColor : opponentColor;
            activeUser.SetData(stats.profile);
            activeGroup.SetData(stats.profile.group);
            activeRankIcon.sprite = Models.con.GetRankSprite(stats.profile.rank);
            activeRankName.text = Models.i18n.Get("rank_" + stats.profile.rank);
            activeScore.text = stats.ops.ToString("N0");
        }

        /// <summary>
        /// Lets callers toggle the whole panel without reaching its GameObject.
        /// </summary>
        public void SetActive(bool activeSelf)
        {
            gameObject.SetActive(activeSelf);
        }
    }
}
