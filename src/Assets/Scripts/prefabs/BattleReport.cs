/*
 * Fills the end-of-battle screen from one battle result. Init works out the player's role and
 * outcome, then fills the header, both sides' unit losses, the loot and the revenge button. The
 * opponent header is filled through the profile visitor overloads. Later button handlers reuse the
 * stored battle.
 */
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using static drataVio.models.Constants;
using drataVio.models.Conversation;
using static drataVio.models.Group;
using drataVio.models.profiles;
using scene;
using scene.audio;
using scene.ui;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Ware = drataVio.models.types.Ware;

namespace prefabs {

public class BattleReport : FullscreenWindow, IProfileView {

	public Button closeButton;
	public Image middleBackground;

	//HeaderCenter Win Lose
	public Text resultText;
	public Text medEvacResult;
	public Image victory;
	public Image defeat;
	public Image victorySmall;
	public Image defeatSmall;
	public AudioSource victorySound;
	public AudioSource defeatSound;

	//Me
	public Logo myLogo;
	public Text myName;
	public Image myRankIcon;
	public Text myGroupInfo;
	public Text myGroupRank;
	public Text myUnits;
	public Transform myRemainingUnits;

	//Opponent
	public Logo opponentLogo;
	public Text opponentName;
	public Image opponentRankIcon;
	public Text opponentGroupInfo;
	public Text opponentGroupRank;
	public Text opponentUnits;
	public Transform opponentRemainingUnits;

	//Footer
	public ResourceEntity money;
	public ResourceEntity arms;
	public ResourceEntity car;
	public ResourceEntity cig;
	public ResourceEntity tech;
	public ResourceEntity rankPoints;

	//Duel overlay
	public Button startRevenge;

	//Animator
	public Animator ani;

	/// <summary>
	/// Set by Init. Every later handler reads this battle.
	/// </summary>
	private GetBattleInfo.Result _battle;
	private bool _animate;


	public int battleID {
		// Reads 0 until Init has stored a battle.
		get { return _battle != null ? _battle.battleID : 0; }
	}

	private void OnEnable() {
		if (!_animate) {
			// Without animation, the animator jumps to the end of layer 0's current state, so the
			// report appears already finished.
			ani.SetTime(ani.GetCurrentAnimatorStateInfo(0).length);
		}
	}

	public void SetCloseAction(UnityAction action = null) {
		// Clearing first keeps repeated calls from stacking handlers. The default close handler
		// always runs before the optional extra action.
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(OnCloseClick);
		if (action != null) {
			closeButton.onClick.AddListener(action);
		}
	}

	private void OnCloseClick() {
		UiController.overlay.fullscreenWindow.Hide();
		Sound.BUTTON.Play();
	}

	public virtual void Init(GetBattleInfo.Result battle, bool animate = false) {
		_animate = animate;

		//if animation is disabled we overwrite the background image of the battle animation
		middleBackground.SetActive(!_animate);

		//close button
		SetCloseAction();

		//initialize the battle
		_battle = battle;
		User me = Models.user;
		// The player counts as attacker only when the attacker is a user profile with the same
		// userID. A non-user attacker makes the player the defender.
		bool isAttacker = _battle.attacker is UserProfile && ((UserProfile)_battle.attacker).userID == me.userID;
		bool won = (isAttacker && _battle.winner=="attacker") || (!isAttacker && _battle.winner=="defender");
		bool isDuel = _battle.sectorID == Assets.scripts.models.Duel.SECTOR_ID;
		// HeaderCenter
		resultText.text = GetResultText(GroupWar.IsGroupWarSector(_battle.sectorID), isAttacker, won, isDuel);
		victory.SetActive(won);
		victorySmall.SetActive(won);
		// Sounds are enabled only for an animated report, so reopening a static report stays
		// silent.
		victorySound.SetActive(won && animate);
		defeat.SetActive(!won);
		defeatSmall.SetActive(!won);
		defeatSound.SetActive(!won && animate);
		medEvacResult.text = Models.i18n.Get("battle.result.medEvac.text", "num",
			_battle.battle.medEvac.ToString().Color("#01ADEF"));
		// The med-evac line is shown only to the attacker, and only when at least one unit was
		// evacuated.
		medEvacResult.gameObject.SetActive(isAttacker && _battle.battle.medEvac > 0);

		// Me
		myLogo.SetData(me, true);
		myName.text = me.name;
		myRankIcon.sprite = Models.con.rankIcons[me.rank];
		myGroupInfo.text = Models.user.hasGroup ? UserHelpers.GroupText(Models.user) : Models.i18n.Get("profile.noGroup");
		myGroupRank.text = Models.user.hasGroup ? Models.i18n.Get("group.rank." + me.groupRank) : string.Empty;
		// Each side's unit slots are ordered by that side's unit list: battle units for the
		// attacker and defense units for the defender.
		List<Unit> myDisplayUnits = isAttacker ? Models.con.battleUnits : Models.con.defenseUnits;
		Dictionary<string, int> myStartUnits = isAttacker ? _battle.battle.attacker.startUnits : _battle.battle.defender.startUnits;
		Dictionary<string, int> myEndUnits = isAttacker ? _battle.battle.attacker.endUnits : _battle.battle.defender.endUnits;
		int startUnitsCount = myStartUnits.Sum((x) => x.Value);
		int endUnitsCount = myEndUnits.Sum((x) => x.Value);
		// Losses are start minus end, formatted with the current culture's group separators. For
		// example, start 1500 and end 900 gives "600" lost of "1,500".
		string lostNum = (startUnitsCount - endUnitsCount).ToString("N0");
		string startNum = startUnitsCount.ToString("N0");
		// The start count takes the alarm color only when no unit survived.
		string startColor = endUnitsCount > 0 ? "#01ADEF" : "#FF0000";
		myUnits.text = Models.i18n.Get("battle.result.losses.text",
			"lost", lostNum.Color("#FF0000"),
			"start", startNum.Color(startColor) );

		// Opponent
		IProfile opponentProfile = isAttacker ? _battle.defender : _battle.attacker;
		// Dispatches to the matching Visit overload, which fills the opponent's logo, name and
		// rank fields.
		opponentProfile.Accept(this);
		List<Unit> opponentDisplayUnits = isAttacker ? Models.con.defenseUnits : Models.con.battleUnits;
		Dictionary<string, int> opponentStartUnits = isAttacker ? _battle.battle.defender.startUnits : _battle.battle.attacker.startUnits;
		Dictionary<string, int> opponentEndUnits = isAttacker ? _battle.battle.defender.endUnits : _battle.battle.attacker.endUnits;
		startUnitsCount = opponentStartUnits.Sum((x) => x.Value);
		endUnitsCount = opponentEndUnits.Sum((x) => x.Value);
		lostNum = (startUnitsCount - endUnitsCount).ToString("N0");
		startNum = startUnitsCount.ToString("N0");
		startColor = endUnitsCount > 0 ? "#01ADEF" : "#FF0000";
		opponentUnits.text = Models.i18n.Get("battle.result.losses.text",
			"lost", lostNum.Color("#FF0000"),
			"start", startNum.Color(startColor) );

		// Footer: Units
		PrepareUnitsDisplay(myRemainingUnits, myStartUnits, myEndUnits, myDisplayUnits);
		PrepareUnitsDisplay(opponentRemainingUnits, opponentStartUnits, opponentEndUnits, opponentDisplayUnits);

		// Footer: Resources
		Ware loot = _battle.battle.loot;
		if (!isAttacker && !won) {
			// A defender who lost sees the loot multiplied by -1, so it reads as a loss. Rank
			// points are shown only for a winning attacker.
			loot *= -1;
		}
		SetLoot(loot, isAttacker && won ? _battle.battle.rankPoints : 0);

		// Duell: revenge
		startRevenge.SetActive(isDuel &&
				!won &&
				!isAttacker &&
				_battle.revengeID == 0 &&
				_battle.dtEnd.AddSeconds(Models.con.game.revengeSeconds) >= drataVio.App.ServerNow);
	}

	private string GetResultText(bool isGroupWarBattle, bool playerIsAttacker, bool playerIsWinner, bool opponentIsPlayer) {
		// The checks run in order, and group war goes first whatever the role. Any case left over
		// keeps the default, which is a lost defense. For example, a losing attacker outside a
		// duel or group war gets "battle.result.lose.text".
		string result = "defenseLose";
		if (isGroupWarBattle && playerIsWinner) {
			result = "groupWarWin";
		} else if (isGroupWarBattle && !playerIsWinner) {
			result = "groupWarLose";
		} else if (playerIsAttacker && !playerIsWinner && opponentIsPlayer) {
			result = "duelLose";
		} else if (playerIsAttacker && playerIsWinner && opponentIsPlayer) {
			result = "duelWin";
		} else if (playerIsAttacker && !playerIsWinner && !opponentIsPlayer) {
			result = "lose";
		} else if (playerIsAttacker && playerIsWinner && !opponentIsPlayer) {
			result = "win";
		} else if (!playerIsAttacker && playerIsWinner) {
			result = "defenseWin";
		}
		return Models.i18n.Get("battle.result."+result+".text");
	}

	private void PrepareUnitsDisplay(Transform container, Dictionary<string, int> startUnits, Dictionary<string, int> endUnits, List<Unit> sort) {
		int counter = 0;
		foreach (Unit displayUnit in sort) {
			// Child i of the container shows sort[i], so the container needs at least as many
			// children as the list has entries.
			RemainingUnit unitDisplay = container.GetChild(counter++).GetComponent<RemainingUnit>();
			int startValue = startUnits.ContainsKey(displayUnit.type) ? startUnits[displayUnit.type] : 0;
			// A unit type missing from the start units counts as 0, and its slot is hidden. A type
			// missing from the end units counts as 0, meaning all of them were lost.
			unitDisplay.SetActive(startValue > 0);
			if (startValue == 0) {
				continue;
			}
			int endValue = endUnits.ContainsKey(displayUnit.type) ? endUnits[displayUnit.type] : 0;
			unitDisplay.SetData(displayUnit.type, startValue, endValue);
		}
	}

	private void SetLoot(Ware loot, int rankPointsNum) {
		// Each resource is shown only when its value is nonzero, so a positive or negative amount
		// appears and zero is hidden.
		money.SetActive(loot.money != 0);
		money.SetValue(loot.money, true);
		arms.SetActive(loot.arms != 0);
		arms.SetValue(loot.arms, true);
		car.SetActive(loot.car != 0);
		car.SetValue(loot.car, true);
		cig.SetActive(loot.cig != 0);
		cig.SetValue(loot.cig, true);
		tech.SetActive(loot.tech != 0);
		tech.SetValue(loot.tech, true);
		rankPoints.SetActive(rankPointsNum != 0);
		rankPoints.SetValue(rankPointsNum, true);
	}

	public void OnPlay() {
		// The flag always includes hiding the battle report. It also adds returning to the map
		// when the map object is active at the moment of the click.
		battle.BattleReturnFlag retFlag = battle.BattleReturnFlag.HIDE_BATTLE_REPORT |
				(scene.GameController.instance.map.gameObject.activeSelf ? battle.BattleReturnFlag.RETURN_TO_MAP : 0);
		GameController.instance.GetBattleController().ShowBattlePlay(_battle, retFlag, (() => {
			// After the replay, the battle units are cleared and both the fullscreen window and
			// the window are closed.
			GameController.instance.GetBattleController().RemoveAllUnits();

			FullscreenWindow.Hide();
			Window.Hide();
		}));
	}

	public void OnRevengeButtonClicked() {
		(new GetRevengeOpponent(_battle.battleID)).Run((result) => {
			// The revenge details window opens with the fetched revenge data, and only then is
			// this report hidden.
			Window.Show("revengeDetails", (RevengeDetailsPage p) => {
				p.UpdateData(result.revenge);
			});
			FullscreenWindow.Hide();
		});
	}

	public void Visit(IUserProfile profile) {
		// The view is reused between battles, so fields hidden by an earlier NPC opponent are
		// turned back on here.
		opponentRankIcon.SetActive(true);
		opponentGroupInfo.SetActive(true);
		opponentGroupRank.SetActive(true);

		opponentLogo.SetData(profile, true);
		opponentName.text = profile.name;
		opponentRankIcon.sprite = Models.con.rankIcons[profile.rank];
		opponentGroupInfo.text = UserHelpers.GroupText(profile);
		// The group rank stays blank when the opponent has no group.
		opponentGroupRank.text = profile.group != null ? Models.i18n.Get("group.rank." + profile.groupRank) : string.Empty;
	}

	public void Visit(INpcProfile profile) {
		// NPC opponents have no rank or group, so those fields are hidden.
		opponentRankIcon.SetActive(false);
		opponentGroupRank.SetActive(false);
		opponentGroupInfo.SetActive(false);

		opponentLogo.SetData(profile, true);
		opponentName.text = profile.name;
	}

	public void Visit(IGroupProfile profile) {
		throw new NotImplementedException();
	}

	public void Visit(IAdminProfile profile) {
		throw new NotImplementedException();
	}
}

} // namespace prefabs
