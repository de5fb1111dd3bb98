using UnityEngine.UI;
using drataVio;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.messaging;
using scene.ui;
using EmotionType = drataVio.models.messaging.Emoji;
using drataVio.core.messaging;

namespace prefabs {
	public class MessagingPages:PageCollection {
		void OnEnable() {
			Models.group.Changed += OnGroupChanged;
		}

		void OnDisable() {
			Models.group.Changed -= OnGroupChanged;
		}

		void OnGroupChanged(object sender, ChangedArgs<Group> e) {
			UpdateTabs();
		}
	}
}
