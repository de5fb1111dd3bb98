/*
 * Shows a holiday star progress message built from a server event. It gives the stars collected
 * and either how many more are needed or a ready notice, and it plays the feedback sound whenever
 * it is shown.
 */
using drataVio.core.serverEvent;
using drataVio.models;
using scene;
using scene.audio;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs {

public class XmasStarFeedback : AbstractFeedback {

	public Text text;

	private XmasStarEvent _event;

	private enum StarsType { ARTICLE, NUMBER }


	private void OnEnable() {
		Sound.FEEDBACK.Play();
	}

	public override AbstractFeedback InitFromEvent(IServerEvent e) {

		// The event is cast with as, so Init receives null for any other event type.
		Init(e as XmasStarEvent);

		// Returns itself so the caller can use the feedback right away.
		return this;
	}

	public void Init(XmasStarEvent e) {
		_event = e;

		// The needed text is built first and is replaced by the ready text when nothing more is
		// needed (0 or less).
		string neededText = Models.i18n.Get("xmasEvent.needed", "needed", GetStarsText(_event.needed, StarsType.NUMBER));
		if (_event.needed <= 0) {
			neededText = Models.i18n.Get("xmasEvent.ready");
		}

		text.text = Models.i18n.Get("xmasEvent.text",
			"title", Models.i18n.Get("xmasEvent.title").Bold(),
			"stars", GetStarsText(_event.stars, StarsType.ARTICLE),
			"needed", neededText
		);

		gameObject.SetActive(true);
	}

	private string GetStarsText(int num, StarsType starsType) {

		// Only exactly 1 uses a singular key. Every other count uses the plural key with the
		// number, so 3 stars gives the plural with num 3.
		if (num == 1) {
			if (starsType == StarsType.ARTICLE) {
				return Models.i18n.Get("xmasEvent.stars.article");
			} else {
				return Models.i18n.Get("xmasEvent.stars.number.sg");
			}
		} else {
			return Models.i18n.Get("xmasEvent.stars.number.pl", "num", num);
		}
	}
}

} // namespace prefabs
