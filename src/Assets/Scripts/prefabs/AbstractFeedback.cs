using drataVio.core.serverEvent;
using UnityEngine;

namespace prefabs {

/// <summary>
/// Base for one feedback popup. FeedbackController steps through these one at a time.
/// </summary>
public abstract class AbstractFeedback : MonoBehaviour {

	private FeedbackController _controller;


	// sets up the feedback for the event and shows it
	public virtual AbstractFeedback InitFromEvent(IServerEvent e) {
		gameObject.SetActive(true);

		return this;
	}

	public AbstractFeedback SetController(FeedbackController controller) {
		_controller = controller;

		return this;
	}

	/// <summary>
	/// Destroys the object, so an instance is never shown twice.
	/// </summary>
	public virtual void Hide() {
		Destroy(gameObject);
	}

	// the player taps the feedback away
	public void OnClick() {
		_controller.Next();
	}
}

} // namespace prefabs
