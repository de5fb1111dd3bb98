/*
 * List section of an outpost page. Every map change while it is enabled fetches the type's
 * transports, with a loading hint shown until the result arrives. The result then fills the
 * scroller and scrolls to the first entry, or shows the no-data hint when the list is empty.
 */
using scene;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using UnityEngine;

namespace prefabs {
    public class OutpostSectionList : AOutpostSection {

		public OutpostPage parent;
		public TransportScroller transportScroller;
		public GameObject loadingHint;
		public GameObject noDataHint;

		public override string GetName() {
			return "list";
		}
		
		private void OnEnable() {
			ChangeEventSource<Map>.Changed += OnMapChanged;
		}

		private void OnDisable() {
			ChangeEventSource<Map>.Changed -= OnMapChanged;
		}

		private void OnMapChanged(object sender, ChangedArgs<Map> args) {
			Refresh();
		}
		
		/// <summary>
		/// The scroller and no-data hint are hidden first, so old content does not show while
		/// loading.
		/// </summary>
		private void Refresh() {
			transportScroller.gameObject.SetActive(false);
			noDataHint.SetActive(false);
			loadingHint.SetActive(true);
			new GetTransports(_type).Run(
				delegate(GetTransports.Result result) {
					transportScroller.SetData(result.transports, _type);
					if (result.transports.Count > 0) transportScroller.ToFirst();

					loadingHint.SetActive(false);
					transportScroller.gameObject.SetActive(result.transports.Count > 0);
					noDataHint.SetActive(result.transports.Count == 0);
				}
			);
		}
	}
}
