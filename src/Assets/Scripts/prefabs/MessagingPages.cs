/*
 * Redraws the tabs whenever a Group changes, and is subscribed to the static event only while
 * enabled.
 */
using UnityEngine.UI;
using drataVio;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.messaging;
using scene.ui;
using drataVio.core.messaging;

namespace prefabs {
	public class MessagingPages:PageCollection {
		void OnEnable() {
			Group.Changed += OnGroupChanged;
		}

		void OnDisable() {
			Group.Changed -= OnGroupChanged;
		}

		void OnGroupChanged(object sender, ChangedArgs<Group> e) {
			UpdateTabs();
		}
	}
}
