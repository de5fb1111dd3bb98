/*
 * Tab page for one ware type's outpost. It shows the outpost's origin state and its revenue, risk
 * and transport ratings, and switches which section child is visible. Each enable shows the stored
 * initial section, then resets it to buildings, so SetInitialSection affects only the next
 * opening. If the type has no outpost, any section request falls back to the hint section.
 */
using drataVio.models;
using scene;
using scene.ui;
using System;
using UnityEngine;
using UnityEngine.UI;
using drataVio.tutorial;

namespace prefabs {
	public class OutpostPage : TabPage {

		#region UI members

		public String type;

		public Image stateIcon;
		public Text resourceTitle;
		public Text stateText;
		public Transform revenue;
		public Transform risk;
		public Transform transport;
		public Transform navigation;

		public Transform sections;
		public Material greyscaler;

		#endregion UI members

		#region Members

		private AOutpostSection _currentSection;
		private string _initialSection = "buildings";
		
		#endregion Members

		public override string GetTitle() {
			return Models.i18n.Get("outpost.title." + type);
		}

		private void OnEnable() {
			UiController.overlay.feedback.AddTutorialStep(Tutorial.OutpostStep()).Show();

			Refresh(_initialSection);
			_initialSection = "buildings";
		}

		public void Refresh(string section) {
			ActivateSection(section);
			SetTitle();
			resourceTitle.text = GetTitle();
		}

		private void SetTitle() {
			if (!Models.map.transports.ContainsKey(type)) return;

			var outpost = Models.map.transports[type];
			// The icon is assigned when the resource event fires, not during this call.
			ResourceHolder.LoadResourceEvent += delegate(ResourceHolder resources) {
				Sprite icon;
				if (resources.mapImagesNamed.TryGetValue(outpost.outpostID, out icon)) {
					stateIcon.sprite = icon;
				}
			};
			stateText.text = Models.i18n.Get("outpost.title.from", "state", Models.con.outposts[outpost.outpostID].name.Color("#01ADEF"));
			SetStat(revenue, Models.con.tradeWares[type].revenue);
			SetStat(risk, Models.con.tradeWares[type].risk);
			SetStat(transport, Models.con.outposts[outpost.outpostID].speed);
		}

		/// <summary>
		/// Each child is named with a number, and children numbered up to value are fully opaque.
		/// For example, with value 3 a child named 2 is opaque and one named 4 is dimmed to 0.2.
		/// </summary>
		private void SetStat(Transform container, int value) {
			foreach (Transform t in container) {
				t.GetComponent<CanvasGroup>().alpha = (int.Parse(t.name) <= value) ? 1f : 0.2f;
			}
		}

		/// <summary>
		/// The early return compares the requested name before any hint substitution. Otherwise
		/// this greys every other navigation tab, deactivates the previous section and activates
		/// the matching one.
		/// </summary>
		private void ActivateSection(string section) {
			if (_currentSection != null && _currentSection.GetName() == section) return;
			if (!Models.map.transports.ContainsKey(type)) section = "hint";
			
			foreach (Transform t in navigation) {
				t.GetComponent<Image>().material = t.name == section ? null : greyscaler;
				t.GetComponent<CanvasGroup>().alpha = t.name == section ? 1f : 0.5f;
			}

			foreach (Transform t in sections) {
				var s = t.GetComponent<AOutpostSection>();
				if (s.GetName() == section) {
					if (_currentSection != null) _currentSection.Deactivate();
					s.Activate(type, out _currentSection);
				}
			}
		}

		public void SetInitialSection(string section) {
			_initialSection = section;
		}
	}
}
