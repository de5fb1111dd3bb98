/*
 * Detail page for one sector of the running group war. SetData stores the sector index; each
 * Group.Changed then loads that sector from Models.group and redraws it, or closes the page if the
 * war is gone. The redraw resets the layout, lets the sector owner call back through the
 * IProfileView Visit methods, runs a countdown while a battle is ongoing, and marks which defense
 * unit types are present. Two timers are shared with the TimerController: a battle countdown and
 * an up timer for how long the sector has been held. Both are removed before each redraw and when
 * the page is disabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using battle;
using drataVio;
using drataVio.core;
using drataVio.core.actions;
using static drataVio.core.TimerController;
using drataVio.models;
using drataVio.models.profiles;

namespace prefabs
{
    public class GroupWarSectorDetailsPage : Page, IProfileView
    {
        /// <summary>
        /// One unit icon per defense unit type, keyed by type, built once in Awake and only toggled
        /// afterwards.
        /// </summary>
        private Dictionary<string, UnitImage> _units = new Dictionary<string, UnitImage>();
        /// <summary>
        /// Battle countdown timer; null when no battle is running.
        /// </summary>
        private Timer _timer;
        
        public GameObject activeBattleIndicator;
        public Text activeBattleCountdown;
        
        public Text detailsText;
        public Button startBattle;

        public Logo ownerImage;
        public Text owner;

        public GameObject rankContainer;
        public Image rankIcon;
        public Text rankName;

        public GameObject groupContainer;
        public Logo groupImage;
        public Text groupName;

        public Text unitCount;
        public GameObject unitContainer;
        public GameObject unitPrefab;
        
        public BattleController battleController;

        
        private int _sectorIndex;
        private Group.GroupWar.Sector _sector;
        /// <summary>
        /// Counts up from the conquer time; registered by the user and NPC Visit methods.
        /// </summary>
        private UpTimer _conquerTimer;


        void Awake()
        {
            foreach (var type in Models.con.defenseUnits)
            {
                // Icons are created in the order of Models.con.defenseUnits; a duplicate type
                // would make Add throw.
                var unit = unitContainer.AddInstance<UnitImage>(unitPrefab);
                unit.sprite = type.typeIcon;
                
                _units.Add(type.type, unit);
            }
        }

        /// <summary>
        /// Only stores the index; within this class the sector is loaded and drawn when
        /// Group.Changed fires.
        /// </summary>
        public void SetData(int sectorIndex)
        {
            _sectorIndex = sectorIndex;
        }

        #region Lifecycle

        private void OnEnable()
        {
            Group.Changed += OnGroupChanged;
        }

        private void OnDisable()
        {
            // Timers are dropped on disable so their callbacks stop writing to a hidden page.
            if (_timer != null)
            {
                TimerController.DeregisterTimer(_timer);
                _timer = null;
            }
            
            if (_conquerTimer != null)
            {
                TimerController.DeregisterTimer(_conquerTimer);
                _conquerTimer = null;
            }
            
            Group.Changed -= OnGroupChanged;
        }

        public void OnGroupChanged(object sender, ChangedArgs<Group> args)
        {
            // A missing war means the sector no longer exists, so the page closes instead of
            // indexing into nothing.
            if (Models.group.groupWar == null)
            {
                Window.Hide(true);
                return;
            }

            this.UpdateGroupData();
        }

        #endregion

        private void UpdateGroupData()
        {
            // The sector is looked up again on every change, so the view always reflects the
            // latest group data.
            _sector = Models.group.groupWar.sectors[_sectorIndex];
            this.UpdateView();
        }
        
        private void UpdateView()
        {
            // Old timers are removed first because the Visit calls below register a new up timer
            // each time; otherwise timers would pile up across redraws.
            if (_timer != null)
            {
                TimerController.DeregisterTimer(_timer);
                _timer = null;
            }
            
            if (_conquerTimer != null)
            {
                TimerController.DeregisterTimer(_conquerTimer);
                _conquerTimer = null;
            }

            // The battle button and the larger size are restored before the owner is visited,
            // because Visit(IGroupProfile) may hide the button and shrink the page for the own
            // group. In both layouts the y position is minus half the height: 650 gives -325, 530
            // gives -265.
            startBattle.gameObject.SetActive(true);
            transform.GetComponent<RectTransform>().sizeDelta = new Vector2(transform.GetComponent<RectTransform>().rect.width, 650);
            transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(transform.GetComponent<RectTransform>().anchoredPosition.x, -325);
            _sector.owner.Accept(this);

            // No battle end time, or one already past, means no battle: the indicator is hidden
            // and the start button is fully enabled.
            if (_sector.dtBattleEnd == null || _sector.dtBattleEnd.Value <= App.ServerNow)
            {
                activeBattleIndicator.SetActive(false);
                this.startBattle.GetComponent<CanvasGroup>().alpha = 1;
                this.startBattle.interactable = true;
            }
            else if (_sector.dtBattleEnd.Value > App.ServerNow)
            {
                activeBattleIndicator.SetActive(true);
                _timer = TimerController.RegisterTimer(_sector.dtBattleEnd.Value, (double remaining) =>
                {
                    var time = Utilities.FormatTime(remaining);

                    // The label is written only when the formatted text differs, which avoids
                    // redundant UI updates on ticks that do not change it.
                    if (time != activeBattleCountdown.text)
                    {
                        activeBattleCountdown.text = time;
                    }
                });
                
                // During a battle the button is dimmed and not clickable.
                this.startBattle.GetComponent<CanvasGroup>().alpha = 0.35f;
                this.startBattle.interactable = false;
            }

            // Total units over all types, for example {a: 3, b: 0, c: 2} gives 5.
            var count = _sector.units.Sum((u) => u.Value);
            this.unitCount.text = count.ToString();

            foreach (var type in Models.con.defenseUnits)
            {
                // A type is marked available only if present with a count above zero; in the
                // example above, b is shown unavailable.
                if (_sector.units.ContainsKey(type.type) && _sector.units[type.type] > 0)
                {
                    _units[type.type].SetAvailability(true);
                }
                else
                {
                    _units[type.type].SetAvailability(false);
                }
            }
        }

        public void OnStartBattle()
        {
            // The attack target carries the sector's ID, owner, units, positions and skin.
            var target = new BattleTargetModel(_sector.sectorID, _sector.owner, _sector.units, _sector.positions, _sector.skin);

            // The battle is flagged to return to the map afterwards, and this page closes right
            // away.
            this.battleController.ShowBattleStart(target, BattleReturnFlag.RETURN_TO_MAP);

            this.Close();
        }

        public override string GetTitle()
        {
            // The index is zero-based, so sector 0 is titled as sector 1.
            return Models.i18n.Get("groupWar.sector.title", "sector", _sectorIndex + 1);
        }
        
        public void Visit(IUserProfile profile)
        {
            this.owner.text = profile.name;
            this.ownerImage.SetData(profile, true);
            this.rankContainer.SetActive(true);
            this.rankIcon.sprite = UserHelpers.RankIcon(profile);
            this.rankName.text = UserHelpers.RankText(profile);

            // The text is filled once right away from server time, then refreshed by the up timer
            // with the elapsed time since conquest.
            this.detailsText.text = Models.i18n.Get("groupWar.sectorDetails.user",
                "name", profile.name.Bold().Color("#01AA98"),
                "duration", Utilities.FormatTime((App.ServerNow - _sector.dtConquer).TotalSeconds).Bold().Color("#00AA3D"),
                "points", _sector.points.ToString("N0").Bold().Color("#00AA3D"));
            
            _conquerTimer = TimerController.RegisterUpTimer(_sector.dtConquer, (double elapsed) =>
            {
                detailsText.text = Utilities.FormatTime(elapsed);
                detailsText.text = Models.i18n.Get("groupWar.sectorDetails.user",
                    "name", profile.name.Bold().Color("#01AA98"),
                    "duration", Utilities.FormatTime(elapsed).Bold().Color("#00AA3D"),
                    "points", _sector.points.ToString("N0").Bold().Color("#00AA3D"));
            });

            // The owner's group is visited next, which fills the group row and may hide the battle
            // button.
            profile.group.Accept(this);
        }

        public void Visit(INpcProfile profile)
        {
            this.owner.text = profile.name;
            this.ownerImage.SetData(profile, true);
            
            this.detailsText.text = Models.i18n.Get("groupWar.sectorDetails.npc",
                "name", profile.name.Bold().Color("#C35F5F"),
                "duration", Utilities.FormatTime((App.ServerNow - _sector.dtConquer).TotalSeconds).Bold().Color("#00AA3D"));

            _conquerTimer = TimerController.RegisterUpTimer(_sector.dtConquer, (double elapsed) =>
            {
                this.detailsText.text = Models.i18n.Get("groupWar.sectorDetails.npc",
                    "name", profile.name.Bold().Color("#C35F5F"),
                    "duration", Utilities.FormatTime(elapsed).Bold().Color("#00AA3D"));
            });
            
            // NPC owners have no rank or group, so both rows are hidden.
            this.rankContainer.SetActive(false);
            this.groupContainer.SetActive(false);
        }
        
        public void Visit(IGroupProfile profile)
        {
            this.groupContainer.SetActive(true);
            this.groupImage.SetData(profile, true);
            this.groupName.text = GroupHelpers.GroupText(profile);

            // A sector held by the own group cannot be attacked: the button is hidden and the page
            // uses the smaller layout.
            if (GroupHelpers.IsMyGroup(profile))
            {
                this.startBattle.gameObject.SetActive(false);
                transform.GetComponent<RectTransform>().sizeDelta = new Vector2(transform.GetComponent<RectTransform>().rect.width, 530);
                transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(transform.GetComponent<RectTransform>().anchoredPosition.x, -265);
            }
        }
        
        public void Visit(IAdminProfile profile)
        {
        }
    }
}
