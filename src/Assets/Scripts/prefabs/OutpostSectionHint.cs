/*
 * Hint section shown when a ware type has no outpost yet. It rates the ware and the next outpost,
 * shows that outpost's picture and name, and lets the player assign it when one is free. After an
 * assignment, the callback switches the parent page to the buildings section.
 */
using drataVio.models;
using scene;
using drataVio.core;
using drataVio.core.actions;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs {
	public class OutpostSectionHint : AOutpostSection {

		#region UI members

		public OutpostPage parent;
		
		public Image outpostImage;
		public Text hintText;
		public Button btnStart;
		
		public Transform revenue;
		public Transform risk;
		public Transform transport;

		#endregion UI members
		
		public override string GetName() {
			return "hint";
		}
		
		private void OnEnable () {
			Refresh();
		}

		private void Refresh() {
			SetStat(revenue, Models.con.tradeWares[_type].revenue);
			SetStat(risk, Models.con.tradeWares[_type].risk);
			var nextOutpostID = Models.map.GetNextOutpostID();
			SetStat(transport, Models.con.outposts[nextOutpostID].speed);

			ResourceHolder.LoadResourceEvent += delegate(ResourceHolder resources) {
				Sprite image;
				if (resources.mapImagesNamed.TryGetValue(nextOutpostID, out image)) {
					outpostImage.sprite = image;
				}
			};
			
			// Both the text and the button follow hasUnassignedOutpost: when it is true, the start
			// text shows and the button is active; otherwise the required text shows and the
			// button is disabled.
			hintText.text = Models.i18n.Get("outpost.hint." + (Models.map.hasUnassignedOutpost ? "start" : "required"), "state",
				Models.con.outposts[nextOutpostID].name.Color("#01ADEF"));
			btnStart.interactable = Models.map.hasUnassignedOutpost;
		}

		/// <summary>
		/// Uses the same rating display as OutpostPage: children named up to value are opaque, the
		/// rest are dimmed.
		/// </summary>
		private void SetStat(Transform container, int value) {
			foreach (Transform t in container) {
				t.GetComponent<CanvasGroup>().alpha = (int.Parse(t.name) <= value) ? 1f : 0.2f;
			}
		}

		public void OnStartButtonClick() {
			new AssignOutpost(_type, Models.map.GetNextOutpostID()).SetButton(btnStart).Run( 
				delegate(DefaultResult a) {
					parent.Refresh("buildings");
				});
		}
	}
}
