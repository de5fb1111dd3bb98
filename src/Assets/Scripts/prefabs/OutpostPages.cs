/*
 * Opens the window page tagged with the map's first outpost.
 */
using drataVio.models;
using drataVio.core;
using drataVio.tutorial;
using UnityEngine;

namespace prefabs {
	public class OutpostPages : PageCollection {
		public void ShowFirstOutpost() {
			Window.Show(Models.map.GetFirstOutpostTag());
		}
	}
}
