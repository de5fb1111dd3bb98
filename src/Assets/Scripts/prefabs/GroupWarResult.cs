/*
 * Shows a group war either as an overview or as live details, chosen when the window is enabled
 * from whether the war is still active. Its buttons move between the two views, leave to the
 * feedback queue or the group pages, and open either group's profile.
 */
using drataVio.core;
using drataVio.core.actions;
using drataVio.models.profiles;
using scene.ui;
using System;

namespace prefabs {

public class GroupWarResult : FullscreenWindow {

	public GroupWarOverview overview;
	public GroupWarDetails details;


	private GetGroupWarInfo.GroupWarInfo _groupWar;
	private bool _useFeedbackController;


	public void SetData(GetGroupWarInfo.GroupWarInfo groupWar, bool useFeedbackController = false) {
		// Must be called before the window is enabled, for example in a ShowFullscreen init
		// callback, because OnEnable reads these values.
		_groupWar = groupWar;
		_useFeedbackController = useFeedbackController;
	}

	private void OnEnable() {
		if (_groupWar == null) {
			// Without data, the overlay is closed first, and then an exception is thrown.
			UiController.overlay.HideFullscreen();
			throw new ArgumentNullException("groupWar not set");
		}

		if (_groupWar.IsActive()) {
			ShowDetails();
		} else {
			ShowOverview();
		}
	}

	public void ShowOverview() {
		details.SetActive(false);

		overview.Init(_groupWar);
		overview.SetActive(true);
	}

	public void HideOverview() {
		// When shown as part of feedback, leaving advances the feedback queue. Otherwise, it opens
		// the group pages on the group wars page.
		if (_useFeedbackController) {
			UiController.overlay.feedback.Next();
		} else {
			UiController.overlay.ShowFullscreen<GroupPagesController>("group", (p) => {
				p.gotoGroupWarsPage = true;
			});
		}
	}

	public void ShowDetails() {
		overview.SetActive(false);

		details.Init(_groupWar);
		details.SetActive(true);
	}

	public void HideDetails() {
		// An active war has no overview to return to, so leaving the details closes the overlay. A
		// finished war goes back to its overview.
		if (_groupWar == null || _groupWar.IsActive()) {
			UiController.overlay.HideFullscreen();
			return;
		}

		overview.SetActive(true);
		details.SetActive(false);
	}

	public void ShowOwnProfile() {
		GroupHelpers.DisplayProfile(drataVio.models.Models.group);
	}

	public void ShowOpponentProfile() {
		GroupHelpers.DisplayProfile(_groupWar.opponent);
	}

}

} // namespace prefabs
