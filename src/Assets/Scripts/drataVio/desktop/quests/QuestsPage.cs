/*
 * Lists the user's quests in a scroller and rebuilds the list on every User change event while the
 * page is enabled. Opening the page with unread quests also sends a request that marks them read.
 */
using UnityEngine;
using drataVio.models;
using drataVio.core.actions;
using System.Linq;

namespace prefabs {
	public class QuestsPage : Page {

		public QuestScroller questScroller;
		public GameObject loadingHint;

        public override string GetTitle() {
			return  Models.i18n.Get ("quests");
		}

        private void OnEnable()
        {
            if (Models.user.numUnreadQuests > 0)
            {
                new MarkQuestsRead().Run();
            }

            ChangeEventSource<User>.Changed += OnUserChanged;
        }

        private void OnDisable()
        {
            ChangeEventSource<User>.Changed -= OnUserChanged;
        }

        private void OnUserChanged(object sender, ChangedArgs<User> args)
        {
            Refresh();
        }

		private void Refresh() {
			questScroller.gameObject.SetActive (false);
			loadingHint.SetActive (true);

			// Quest order follows the dictionary's Values, and the jump to the top is skipped for
			// an empty list.
			questScroller.SetData (Models.user.quests.Values.ToList());

            if (Models.user.quests.Count > 0)
            {
				questScroller.ToFirst ();
			}

			loadingHint.SetActive (false);
			questScroller.gameObject.SetActive (true);
		}
	}
}
