/*
 * Base type for overlay screens. A screen opens through the overlay, using its GameObject tag as
 * the key.
 */
using drataVio.core;
using UnityEngine;

namespace prefabs {
public class FullscreenWindow : MonoBehaviour {

	public void Show() {
		scene.ui.UiController.overlay.ShowFullscreen(tag);
	}

	public static void Hide() {
		scene.ui.UiController.overlay.HideFullscreen();
	}
}

} // namespace prefabs
