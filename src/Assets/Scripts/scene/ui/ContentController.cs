/*
 * Forwards content window requests, identified by tag, to the static Window.Show.
 */
namespace scene.ui {
	using UnityEngine;
	using drataVio.core;
	using drataVio.models;
	
	public class ContentController : MonoBehaviour {
		
		public prefabs.Window window = null;
		
		public void ShowWindow(string contentTag) {
			prefabs.Window.Show(contentTag);
		}
	}
}
