/*
 * Shows one row of the group war list for a single war entry. SetData stores the entry and asks
 * the opponent profile to call back through the IProfileView Visit methods; only the group
 * callback fills the opponent logo and name. It then writes the time range, duration and score,
 * and picks the result label and colour. Clicking the row loads the full war info and opens it in
 * a fullscreen result page.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.profiles;

namespace prefabs
{
    public class GroupWarListEntry : MonoBehaviour, IProfileView
    {
        public Logo opponentLogo;

        public Text opponentName;
        public Text time;

        public Text duration;

        public Text score;

        public Button result;
        public Text resultText;

        /// <summary>
        /// Kept after SetData so that SetResultText, SetColors and OnClick can read the same entry
        /// later.
        /// </summary>
        private GetGroupWars.GroupWarEntry _data;
        
        public Color activeColor;
        public Color victoryColor;
        public Color defeatColor;


        public void SetData(GetGroupWars.GroupWarEntry data)
        {
            _data = data;
            
            // Double dispatch: the profile calls back into one of the Visit overloads below. Only
            // Visit(IGroupProfile) writes anything, so other profile kinds leave the logo and name
            // as they were.
            _data.opponent.Accept(this);

            // A war with no end time is treated as still running: the duration is blank and the
            // end shows as "???".
            if (!_data.dtEnd.HasValue)
            {
                duration.text = string.Empty;
                time.text = Utilities.GetNaturalTime(_data.dtStart.ToLocalTime()) + " - ???";
            }
            else
            {
                var duration = _data.dtEnd.Value - _data.dtStart;
                this.duration.text = Utilities.FormatTime(duration);

                // When start and end fall on the same local day, the end is shown only as a short
                // time ("t"), not as a second natural date.
                if (_data.dtStart.ToLocalTime().Date == _data.dtEnd.Value.ToLocalTime().Date)
                {
                    time.text = Utilities.GetNaturalTime(_data.dtStart.ToLocalTime()) + " - " + _data.dtEnd.Value.ToLocalTime().ToString("t");
                }
                else
                {
                    time.text = Utilities.GetNaturalTime(_data.dtStart.ToLocalTime()) + " - " + Utilities.GetNaturalTime(_data.dtEnd.Value.ToLocalTime());
                }
            }
            
            // "N0" adds group separators and no decimals, so 12345 and 800 become "12,345 : 800"
            // under an en-US culture.
            score.text = _data.points.ToString("N0") + " : " + _data.opponentPoints.ToString("N0");
            
            SetResultText();
            SetColors();
        }

        private void SetResultText()
        {
            // Active is tested before victory, so a running war reads "active" even if it is
            // currently ahead on points.
            if (_data.IsActive())
            {
                resultText.text = Models.i18n.Get("active");
            }
            else if (_data.IsVictory())
            {
                resultText.text = Models.i18n.Get("victory");
            }
            else
            {
                resultText.text = Models.i18n.Get("defeat");
            }
        }

        private void SetColors()
        {
            if (_data.IsActive())
            {
                result.GetComponent<Image>().color = activeColor;
                score.color = activeColor;
            }
            else if (_data.IsVictory())
            {
                result.GetComponent<Image>().color = victoryColor;
                score.color = victoryColor;
            }
            else
            {
                result.GetComponent<Image>().color = defeatColor;
                score.color = defeatColor;
            }
        }

        public void OnClick()
        {
            // The entry only carries summary data, so the full war info is requested by warID
            // before the fullscreen page is opened.
            new GetGroupWarInfo(_data.warID).Run((result) =>
            {
                scene.ui.UiController.overlay.ShowFullscreen<GroupWarResult>("groupWarResult", page =>
                {
                    // The second argument is passed as false to the result page's SetData.
                    page.SetData(result.warInfo, false);
                });
            });
        }

        public void Visit(IUserProfile profile)
        {
        }

        public void Visit(INpcProfile profile)
        {
        }

        public void Visit(IGroupProfile profile)
        {
            opponentLogo.SetData(profile, true);
            opponentName.text = profile.name;
        }

        public void Visit(IAdminProfile profile)
        {
        }
    }
}
