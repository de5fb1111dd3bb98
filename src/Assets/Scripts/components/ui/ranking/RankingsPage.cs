/*
 * Tab page that loads one ranking type once the UI controller reports it is initialized. Refresh
 * hides the list behind a loading hint, requests the ranking, then fills the player's own entry
 * and the scroller. ToggleMyRange flips the range flag sent with the next request.
 */
using System.Collections.Generic;
using drataVio.core.actions;
using drataVio.models.profiles;
using UnityEngine;

namespace prefabs
{
	public class RankingsPage : TabPage
	{
		public GameObject _scrollArea;

		public string rankingType;
		public RankingScroller rankingScroller;
		public GameObject loadingHint;
		public RankingEntry _myRank;
		public GameObject highlighter;

		GetRanking.RankingType _type = null;
		bool _myRange = false;

		public override string GetTitle()
		{
			return drataVio.models.Models.i18n.Get("ranking." + rankingType);
		}

		void OnEnable()
		{
			scene.ui.UiController.InitializedEvent += () => {
				SetRankingType(GetRanking.RankingType.FromString(rankingType));
				_myRange = false;
				Refresh();
			};
		}

		public void Refresh()
		{
			rankingScroller.gameObject.SetActive(false);
			loadingHint.SetActive(true);

			// The highlighter reflects the requested flag. SetData may later replace _myRange with
			// the result's showPlayerRange without touching the highlighter.
			highlighter.SetActive(_myRange);

			new GetRanking(_type, 0, _myRange).Run((result) => {
				SetData(result);

				if (result.ranking.Count > 0) {
					rankingScroller.ToFirst();
				}

				rankingScroller.gameObject.SetActive(true);
				loadingHint.SetActive(false);
			});
		}

		public void SetRankingType(GetRanking.RankingType type)
		{
			_type = type;
		}

		public void SetData(drataVio.core.actions.GetRanking.Result result)
		{
			_myRange = result.showPlayerRange;

			IProfile player = result.player;
			List<IProfile> ranking = result.ranking;

			player.Accept(_myRank);

			// An empty ranking hides the scroll area, while the player's own entry is still
			// filled.
			_scrollArea.SetActive(ranking.Count > 0);

			rankingScroller.SetData(ranking);
		}

		public void ToggleMyRange()
		{
			_myRange = !_myRange;
			Refresh();
		}
	}
}
