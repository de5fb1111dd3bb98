/*
 * Base class for the outpost page's swappable sections. Each section reports a name, and the page
 * shows one by calling Activate with the ware type. The static tables map a ware type key to the
 * building type keys that sections use to look up town buildings, depots and shops. Because these
 * are StringDictionary instances, a key outside the four listed returns null rather than throwing.
 */
using scene;
using scene.audio;
using System.Collections.Specialized;
using UnityEngine;
using UnityEngine.UI;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.tutorial;

namespace prefabs {
    public abstract class AOutpostSection : MonoBehaviour {

		#region Static members

		/// <summary>
		/// Maps a ware type to its production building key, e.g. "car" gives "carProduction".
		/// </summary>
		protected static readonly StringDictionary WARETYPE_TO_PRODUCTION = new StringDictionary() {
			{ "arms", "armsProduction" },
			{ "car", "carProduction" },
			{ "cig", "cigProduction" },
			{ "tech", "techProduction" }
		};

		protected static readonly StringDictionary WARETYPE_TO_DEPOT = new StringDictionary() {
			{ "arms", "armsDepot" },
			{ "car", "carDepot" },
			{ "cig", "cigDepot" },
			{ "tech", "techDepot" }
		};

		protected static readonly StringDictionary WARETYPE_TO_TRANSPORT = new StringDictionary() {
			{ "arms", "armsTransport" },
			{ "car", "carTransport" },
			{ "cig", "cigTransport" },
			{ "tech", "techTransport" }
		};

		public static readonly StringDictionary WARETYPE_TO_SHOP = new StringDictionary() {
			{ "arms", "arms" },
			{ "car", "car" },
			{ "cig", "cig" },
			{ "tech", "tech" }
		};

		public static readonly StringDictionary SHOP_TO_OUTPOST = new StringDictionary() {
			{ "arms", "arms" },
			{ "car", "car" },
			{ "cig", "cig" },
			{ "tech", "tech" }
		};

		#endregion Static members

		#region Members

		/// <summary>
		/// Holds the ware type set by Activate; subclasses read it to pick buildings, prices and
		/// icons.
		/// </summary>
		protected string _type;
		public abstract string GetName();

		#endregion Members

		#region Properties

		#endregion Properties

		/// <summary>
		/// The type is stored before SetActive(true), so the subclass OnEnable that this triggers
		/// already sees the new type. The current reference is handed back before OnActivate runs.
		/// </summary>
		public void Activate(string type, out AOutpostSection current) {
			_type = type;
			 gameObject.SetActive(true);
			current = this;
			OnActivate();
		}

		public virtual void OnActivate() { }

		public void Deactivate() {
			gameObject.SetActive(false);
		}
	}
}
