/*
 * Owns every fullscreen page under this object and keeps at most one of them visible. The pages
 * are indexed by their GameObject tag the first time the controller is enabled. Show hides the
 * current page, activates the container, runs an optional init callback and then activates the
 * requested page.
 */
using drataVio.core;
using scene.audio;
using scene.ui;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace prefabs {
public class FullscreenWindowController : MonoBehaviour {
	public delegate void FullscreenWindowInit<T>(T fw) where T: FullscreenWindow;


	private Dictionary<string, FullscreenWindow> _pages;


	public string activeTag { get; private set; }


	private void OnEnable() {
		if(_pages == null)
			_pages = gameObject.Children().ToDictionary(go => go.tag, go => go.GetComponent<FullscreenWindow>());
	}

	public void Hide() {
		if (gameObject.activeSelf) {
			// The close sound plays only when something was actually visible.
			Sound.WINDOW_CLOSE.Play();
			gameObject.SetActive(false);
		}

		activeTag = string.Empty;

		if (_pages == null)
			return;

		foreach (FullscreenWindow fw in _pages.Values)
			fw.gameObject.SetActive(false);
	}

	public void Show(string tag) {
		Show<FullscreenWindow>(tag, null);
	}

	public void Show<T>(string tag, FullscreenWindowInit<T> init) where T: FullscreenWindow {
		// On the first Show, the index does not exist yet. Activating the container on the next
		// line runs OnEnable, which builds it before the lookup.
		if (_pages != null)
			Hide();

		gameObject.SetActive(true);

		if (!_pages.ContainsKey(tag))
			throw new InvalidOperationException("fullscreen window tag not found (tag = " + tag + ")");

		T fw = _pages[tag] as T;
		if (init != null)
			init(fw);

		activeTag = tag;
		fw.gameObject.SetActive(true);
	}

	public bool IsVisible() {
		return gameObject.activeSelf;
	}
}

} // namespace prefabs
