/*
 * Rank overview page that lists every rank and tracks the player's progress. The rank rows are
 * built on the first User change event. Each event then updates the progress bar, the points
 * within the current rank and the current and next rank icons, and moves the highlight to the
 * current rank row.
 */
using System.Collections.Generic;
using drataVio.core;
using drataVio.models;
using UnityEngine;
using UnityEngine.UI;

public class RanksPage : prefabs.Page {
	public GameObject rankPrefab;

	public Text rankPoints;
	public Slider progress;

	public Image currentRankIcon;
	public Image nextRankIcon;

	public GameObject leftCol;
	public GameObject rightCol;

	private int _currentRank = 0;
	private int _currentProgress = -1;

	private List<RankItem> _ranks;

	public override string GetTitle()
	{
		return  Models.i18n.Get("ranksOverview");
	}

	private void OnEnable()
	{
		ChangeEventSource<User>.Changed += OnUserChange;
	}

	private void OnDisable()
	{
		ChangeEventSource<User>.Changed -= OnUserChange;
	}

	public void OnUserChange(object sender, ChangedArgs<User> args)
	{
		if (_ranks == null) {
			Init();
		}

		UpdateCurrentRank(args.Now);
	}

	private void Init()
	{
		_ranks = new List<RankItem>();

		for(int i = 1; i <= Models.con.ranks.Count; i++) {
			// The integer half goes to the left column, e.g. with 15 ranks, ranks 1 to 7 go left
			// and 8 to 15 right. _ranks[i - 1] holds rank i.
			GameObject col = i <= Models.con.ranks.Count / 2 ? leftCol : rightCol;
			var item = col.AddInstance<RankItem>(rankPrefab);
			item.Init(i);
			_ranks.Add(item);
		}
	}

	private void UpdateCurrentRank(User user)
	{
		// At the last rank there is no next threshold, so nothing on the page is updated.
		if (user.rank == Models.con.ranks.Count) {
			return;
		}

		// update progress bar
		_currentProgress = user.rankProgress;
		progress.value = _currentProgress;

		// update current ranks points
		int min = Models.con.ranks[user.rank - 1];
		int max = Models.con.ranks[user.rank];
		int current = user.rankPoints;
		// Points count from the current rank's threshold, e.g. thresholds 1000 and 2500 with 1800
		// points show 800 / 1500.
		rankPoints.text = string.Format("{0} / {1}", current - min, max - min);

		// update rank icons
		currentRankIcon.sprite = Models.con.GetRankSprite(user.rank);
		nextRankIcon.sprite = Models.con.GetRankSprite(user.rank + 1);

		if (user.rank != _currentRank) {
			// _currentRank 0 means no row is highlighted yet.
			if (_currentRank > 0) {
				_ranks[_currentRank - 1].SetNormal();
			}

			_ranks[user.rank - 1].SetCurrent();
			_currentRank = user.rank;
		}
	}
}
