/*
 * Shows queued feedback one entry at a time. Tutorial steps, messages and server-event handlers
 * add entries, but only Show displays the first one, skipping steps that are already completed.
 * Display and CloseCurrent both choose by entry kind: a feedback prefab, a fullscreen page, or the
 * text panel. Next and OnClick close the current entry and show the next. While a battle is
 * watched, _suspended blocks Show until Continue is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using drataVio.core.serverEvent;
using drataVio.models;
using drataVio.tutorial;
using scene;
using scene.audio;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs {

public class FeedbackController : MonoBehaviour {

	// one feedback in the queue: a tutorial step, a message, a feedback prefab for a server event or a fullscreen page
	private sealed class Entry {
		public TutorialStep step;
		public string text;
		public Action onClick;
		public AbstractFeedback prefab;
		public IServerEvent serverEvent;
		public Action showFullscreen;
		/// <summary>
		/// Set only on battle-start entries so that DiscardBattleReport can find them.
		/// </summary>
		public int? battleID;
	}

	public GameObject panel;
	public Text titleText;
	public Text messageText;
	public XmasStarFeedback xmasStarFeedbackPrefab;

	/// <summary>
	/// Served first in, first out; index 0 is shown next.
	/// </summary>
	private readonly List<Entry> _queue = new List<Entry>();
	/// <summary>
	/// Null when nothing is shown. While it is set, Show does nothing.
	/// </summary>
	private Entry _current;
	private AbstractFeedback _currentFeedback;
	/// <summary>
	/// Set by WatchBattle and cleared by Continue.
	/// </summary>
	private bool _suspended;


	private void Awake() {
		// The text panel starts hidden unless an entry is already showing.
		if (_current == null)
			panel.SetActive(false);
	}

	private void OnDestroy() {
		UnregisterEvents();
	}

	#region Queue

	public FeedbackController AddTutorialStep(TutorialStep step) {
		// A step is queued only if it is not completed, is due, and no step of the same name is
		// current or queued, so adding the same step twice leaves one entry.
		if (!step.IsCompleted() && step.IsDue() && !IsQueued(step))
			_queue.Add(new Entry { step = step });

		return this;
	}

	public void AddFeedbackMessage(string text, Action onClick) {
		// Messages are not checked for duplicates.
		_queue.Add(new Entry { text = text, onClick = onClick });
	}

	public void DiscardBattleReport(int battleID) {
		// Other entries have a null battleID, which never equals an int, so only this battle's
		// entries are removed.
		_queue.RemoveAll(e => e.battleID == battleID);

		// the battle's report shows now: what comes next waits until the battle is left (BattleController.Hide continues)
		if (_current != null && _current.battleID == battleID)
			CloseCurrent();
	}

	private bool IsQueued(TutorialStep step) {
		return (_current != null && _current.step != null && _current.step.name == step.name)
			|| _queue.Any(e => e.step != null && e.step.name == step.name);
	}

	#endregion

	#region Display

	public void Show() {
		if (_suspended || _current != null)
			return;

		while (_queue.Count > 0) {
			Entry entry = _queue[0];
			_queue.RemoveAt(0);

			// Steps completed while they waited are dropped, and the loop moves on to the next
			// entry.
			if (entry.step != null && entry.step.IsCompleted())
				continue;

			_current = entry;
			Display(entry);
			return;
		}
	}

	// closes the current feedback and shows the next one
	public void Next() {
		CloseCurrent();
		Show();
	}

	// the player taps the current message: runs its action, then goes on
	public void OnClick() {
		if (_current == null)
			return;

		// The click action is read before CloseCurrent clears _current. It runs after closing, so
		// when WatchBattle sets _suspended, the Show below returns at once.
		Action onClick = _current.onClick;
		CloseCurrent();

		if (onClick != null)
			onClick();

		Show();
	}

	// resumes after a battle or another screen hid the feedback
	public void Continue() {
		_suspended = false;
		Show();
	}

	private void Display(Entry entry) {
		// Entry kind is checked in order: prefab, then fullscreen, then text panel. A prefab is
		// created under this object and calls Next when tapped.
		if (entry.prefab != null) {
			_currentFeedback = Instantiate(entry.prefab, transform, false)
				.SetController(this)
				.InitFromEvent(entry.serverEvent);
			return;
		}

		if (entry.showFullscreen != null) {
			entry.showFullscreen();
			return;
		}

		// The title is shown only for tutorial steps. Other entries show just their text.
		titleText.gameObject.SetActive(entry.step != null);
		titleText.text = entry.step != null ? entry.step.GetTitle() : string.Empty;
		messageText.text = entry.step != null ? entry.step.GetText() : entry.text;
		panel.SetActive(true);
		Sound.FEEDBACK.Play();
	}

	private void CloseCurrent() {
		if (_current == null)
			return;

		Entry entry = _current;
		// Cleared before the kind-specific cleanup, so a repeated call returns early.
		_current = null;

		if (entry.prefab != null) {
			if (_currentFeedback != null)
				_currentFeedback.Hide();
			_currentFeedback = null;
		} else if (entry.showFullscreen != null) {
			UiController.overlay.HideFullscreen();
		} else {
			panel.SetActive(false);

			// A tutorial step is marked completed only when its panel is closed.
			if (entry.step != null)
				entry.step.Complete();
		}
	}

	#endregion

	#region Server events

	public void RegisterEvents() {
		// OverlayController registers on every enable: never subscribe twice
		UnregisterEvents();

		AchievementEvent.On += OnAchievementEvent;
		RankUpEvent.On += OnRankUpEvent;
		QuestEvent.On += OnQuestEvent;
		UnlockUnitEvent.On += OnUnlockUnitEvent;
		BattleStartEvent.On += OnBattleStartEvent;
		HasBeenAttackedEvent.On += OnHasBeenAttackedEvent;
		GroupJoinedEvent.On += OnGroupJoinedEvent;
		DeleteGroupEvent.On += OnDeleteGroupEvent;
		DismissedFromGroupEvent.On += OnDismissedFromGroupEvent;
		GroupRankChangedEvent.On += OnGroupRankChangedEvent;
		GroupWarEndEvent.On += OnGroupWarEndEvent;
		TransportRazziaEvent.On += OnTransportRazziaEvent;
		TransportPatrolEvent.On += OnTransportPatrolEvent;
		XmasStarEvent.On += OnXmasStarEvent;
		XmasRewardEvent.On += OnXmasRewardEvent;
		ClearMapEvent.On += OnClearMapEvent;
	}

	private void UnregisterEvents() {
		AchievementEvent.On -= OnAchievementEvent;
		RankUpEvent.On -= OnRankUpEvent;
		QuestEvent.On -= OnQuestEvent;
		UnlockUnitEvent.On -= OnUnlockUnitEvent;
		BattleStartEvent.On -= OnBattleStartEvent;
		HasBeenAttackedEvent.On -= OnHasBeenAttackedEvent;
		GroupJoinedEvent.On -= OnGroupJoinedEvent;
		DeleteGroupEvent.On -= OnDeleteGroupEvent;
		DismissedFromGroupEvent.On -= OnDismissedFromGroupEvent;
		GroupRankChangedEvent.On -= OnGroupRankChangedEvent;
		GroupWarEndEvent.On -= OnGroupWarEndEvent;
		TransportRazziaEvent.On -= OnTransportRazziaEvent;
		TransportPatrolEvent.On -= OnTransportPatrolEvent;
		XmasStarEvent.On -= OnXmasStarEvent;
		XmasRewardEvent.On -= OnXmasRewardEvent;
		ClearMapEvent.On -= OnClearMapEvent;
	}

	private void OnAchievementEvent(AchievementEvent e) {
		AddFeedbackMessage(Models.i18n.Get("feedback.achievement",
			"title", e.achievement.GetCon().GetTitle(),
			"stage", e.achievement.stage
		), null);
	}

	private void OnRankUpEvent(RankUpEvent e) {
		AddFeedbackMessage(Models.i18n.Get("feedback.rankUp", "rank", Models.i18n.Get("rank_" + e.newRank)), null);
	}

	private void OnQuestEvent(QuestEvent e) {
		AddFeedbackMessage(Models.i18n.Get("feedback.quest", "title", e.quest.GetCon().GetTitle(e.quest.level)), null);
	}

	private void OnUnlockUnitEvent(UnlockUnitEvent e) {
		AddFeedbackMessage(Models.i18n.Get("feedback.unlockUnit", "unit", Models.i18n.Get("units_" + e.unitType + "_name")), null);
	}

	private void OnBattleStartEvent(BattleStartEvent e) {
		int battleID = e.battleStart.battleID;

		// The entry keeps the battle id so it can be discarded. Clicking it suspends the queue and
		// plays that battle.
		_queue.Add(new Entry {
			text = Models.i18n.Get("feedback.battleStart"),
			battleID = battleID,
			onClick = () => WatchBattle(battleID)
		});
	}

	// the battle hides the feedback until BattleController.Hide continues it
	private void WatchBattle(int battleID) {
		_suspended = true;
		// Passes BattleReturnFlag.None.
		GameController.instance.GetBattleController().ShowBattlePlay(battleID, global::battle.BattleReturnFlag.None);
	}

	private void OnHasBeenAttackedEvent(HasBeenAttackedEvent e) {
		AddFeedbackMessage(Models.i18n.Get("feedback.hasBeenAttacked"), () => Window.Show("battleReports"));
	}

	private void OnGroupJoinedEvent(GroupJoinedEvent e) {
		AddFeedbackMessage(Models.i18n.Get("feedback.groupJoined", "group", e.groupText), null);
	}

	private void OnDeleteGroupEvent(DeleteGroupEvent e) {
		AddFeedbackMessage(Models.i18n.Get("feedback.deleteGroup", "group", e.groupText), null);
	}

	private void OnDismissedFromGroupEvent(DismissedFromGroupEvent e) {
		AddFeedbackMessage(Models.i18n.Get("feedback.dismissedFromGroup", "group", e.groupText), null);
	}

	private void OnGroupRankChangedEvent(GroupRankChangedEvent e) {
		AddFeedbackMessage(Models.i18n.Get("feedback.groupRankChanged." + e.changeType), null);
	}

	private void OnGroupWarEndEvent(GroupWarEndEvent e) {
		// Opens the group war result page as a fullscreen entry, which CloseCurrent closes with
		// HideFullscreen.
		_queue.Add(new Entry {
			showFullscreen = () => {
				GroupWarResult page = UiController.overlay.groupWarResult;
				page.SetData(e.groupWar, true);
				page.Show();
			}
		});
	}

	private void OnTransportRazziaEvent(TransportRazziaEvent e) {
		AddFeedbackMessage(Models.i18n.Get("feedback.transportRazzia",
			"tradeWare", Models.i18n.Get("outpost.tradeWare." + e.wareType, "num", e.amount.ToString("N0"))
		), null);
	}

	private void OnTransportPatrolEvent(TransportPatrolEvent e) {
		AddFeedbackMessage(Models.i18n.Get("feedback.transportPatrol",
			"tradeWare", Models.i18n.Get("outpost.tradeWare." + e.wareType, "num", e.amount.ToString("N0"))
		), null);
	}

	private void OnXmasStarEvent(XmasStarEvent e) {
		// Queued as a prefab entry. Display creates the prefab and passes this event to
		// InitFromEvent.
		_queue.Add(new Entry { prefab = xmasStarFeedbackPrefab, serverEvent = e });
	}

	private void OnXmasRewardEvent(XmasRewardEvent e) {
		AddFeedbackMessage(Models.i18n.Get("feedback.xmasReward." + e.clazz,
			"type", e.type,
			"num", e.num.ToString("N0")
		), null);
	}

	private void OnClearMapEvent(ClearMapEvent e) {
		// Hands the event to the sector liberation page and shows it as a fullscreen entry.
		_queue.Add(new Entry {
			showFullscreen = () => {
				SectorLiberation page = UiController.overlay.sectorLiberation;
				page.OnClearMapEvent(e);
				page.Show();
			}
		});
	}

	#endregion
}

} // namespace prefabs
