/*
 * Row view for one battle report. SetData stores a GetBattles.BattleEntry and renders a state
 * icon, the opponent, the end time and a button tinted by result. The opponent is drawn through a
 * visitor: Accept calls back into the matching Visit overload. Users show rank and group, NPCs
 * hide them, and group or admin opponents throw. The state icon index comes from role, result, the
 * group war flag and revenge data, and is resolved through the owning BattleReportsPage. Clicking
 * loads the battle's details and either plays an unresolved battle or opens its report.
 */
using System;
using battle;
using drataVio;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.profiles;
using scene;
using scene.ui;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace prefabs
{
    public class BattleEntry : UIBehaviour, IProfileView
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

        /// <summary>
        /// Button tints for won, lost and any other result.
        /// </summary>
        public Color winColor;
        public Color loseColor;
        public Color activeColor;

        public Image stateImage;
        public Logo opponentLogo;
        public Image opponentRankIcon;
        public Text opponentName;
        public Text opponentRankName;
        public Text opponentGroupName;
        public Text timeText;
        public Image stateButtonImage;
        public Text stateButtonText;

        /// <summary>
        /// Must be assigned, because state sprites are looked up through it.
        /// </summary>
        public BattleReportsPage _page;

        private GetBattles.BattleEntry _battleEntry;

        public void SetData(GetBattles.BattleEntry battleEntry)
        {
            _battleEntry = battleEntry;
            RenderView();
        }

        private void RenderView()
        {
            stateImage.sprite = GetStateSprite();
            // Dispatches to the Visit overload that matches the opponent's profile type.
            _battleEntry.opponent.Accept(this);

            // Battles that ended today in local time show only the time, e.g. "14:05"; older ones
            // show the date, e.g. "03.02.2021".
            DateTime dtEnd = _battleEntry.dtEnd.ToLocalTime();
            if (dtEnd.Date == DateTime.Today)
            {
                timeText.text = dtEnd.ToString("HH:mm");
            } else
            {
                timeText.text = dtEnd.ToString("dd.MM.yyyy");
            }

            stateButtonImage.color = GetButtonColor();
            stateButtonText.text = GetButtonText();
        }

        public void Visit(IUserProfile profile)
        {
            // The same row may earlier have shown an NPC opponent, which hides these elements, so
            // they are switched back on here.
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
            opponentRankIcon.gameObject.SetActive(false);
            opponentRankName.gameObject.SetActive(false);
            opponentGroupName.gameObject.SetActive(false);
            opponentName.text   = profile.name;
            opponentLogo.SetData(profile, true);
        }

        public void Visit(IGroupProfile profile)
        {
            // A group or admin opponent throws here, which aborts this row's render.
            throw new NotSupportedException();
        }

        public void Visit(IAdminProfile profile)
        {
            throw new NotSupportedException();
        }

        private Sprite GetStateSprite()
        {
            // The value -1 remains only when no branch matches, and the page's GetStateSprite then
            // throws.
            var spriteIndex = -1;
            // Lost defence: 7 while no revenge exists and the end time plus revengeSeconds has not
            // passed server time, 0 once that window is over, and 9 for a negative revengeID. E.g.
            // revengeSeconds 3600 and an end at 10:00 give 7 until 11:00, then 0.
            if (_battleEntry.role == "defender" && _battleEntry.result == "lose")
            {
                if (_battleEntry.revengeID == 0)
                {
                    if (_battleEntry.dtEnd.AddSeconds(Models.con.game.revengeSeconds) >= App.ServerNow)
                    {
                        spriteIndex = 7;
                    } else
                    {
                        spriteIndex = 0;
                    }
                } else if (_battleEntry.revengeID > 0)
                {
                    // With a revenge linked, the result depends on ID order: 0 when this battle's
                    // ID is lower than revengeID, otherwise 8.
                    if (_battleEntry.battleID < _battleEntry.revengeID)
                    {
                        spriteIndex = 0;
                    } else
                    {
                        spriteIndex = 8;
                    }
                } else
                {
                    spriteIndex = 9;
                }
            } else if (_battleEntry.role == "defender" && _battleEntry.result == "win")
            {
                // Won defence: 2 when there is no revenge or this battle's ID precedes it,
                // otherwise 9.
                if (_battleEntry.revengeID == 0 || _battleEntry.battleID < _battleEntry.revengeID)
                {
                    spriteIndex = 2;
                } else
                {
                    spriteIndex = 9;
                }
            } else if (_battleEntry.isGroupWar && _battleEntry.result == "win")
            {
                spriteIndex = 5;
            } else if (_battleEntry.isGroupWar && _battleEntry.result == "lose")
            {
                spriteIndex = 6;
            } else if (_battleEntry.role == "attacker" && _battleEntry.result == "lose")
            {
                spriteIndex = 1;
            } else if (_battleEntry.role == "attacker" && _battleEntry.result == "win")
            {
                spriteIndex = 3;
            } else if (_battleEntry.result == "none")
            {
                spriteIndex = 4;
            }
            return _page.GetStateSprite(spriteIndex);
        }

        private Color GetButtonColor()
        {
            // Any result other than "win" or "lose", including "none", counts as active.
            switch (_battleEntry.result)
            {
                case "win": return winColor;
                case "lose": return loseColor;
                default: return activeColor;
            }
        }

        private string GetButtonText()
        {
            switch (_battleEntry.result)
            {
                case "win": return Models.i18n.Get("win");
                case "lose": return Models.i18n.Get("lose");
                default: return Models.i18n.Get("active");
            }
        }

        public void OnButtonClicked()
        {
            new GetBattleInfo(_battleEntry.battleID).Run(result =>
            {
                // For an unresolved battle, it is played with OPEN_REPORTS, plus RETURN_TO_MAP
                // when the map is active, and the window is hidden. Otherwise the report opens
                // fullscreen.
                if (result.winner == "none")
                {
                    BattleReturnFlag flag = BattleReturnFlag.OPEN_REPORTS | (GameController.instance.map.gameObject.activeSelf ? BattleReturnFlag.RETURN_TO_MAP : BattleReturnFlag.None);
                    GameController.instance.GetBattleController().ShowBattlePlay(result, flag, null, false);

                    Window.Hide(true);
                } else
                {
                    UiController.overlay.ShowFullscreen<BattleReport>("battleReport", page =>
                    {
                        page.Init(result, false);
                    });
                }
            });
        }
    }

    /// <summary>
    /// Empty PageCollection subclass; all of its behaviour comes from the base class.
    /// </summary>
    public class BattleReportPages : PageCollection
    {
    }
}
