/*
 * Renders one row of a transport history list: SetData stores the entry and ware type, then sets
 * the icon, signed amount, translated result text and relative date from them.
 */
using UnityEngine;
using UnityEngine.UI;

using scene;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;

namespace prefabs {

	public class TransportEntry : MonoBehaviour {

		public Image resultIcon;
		public Text resultText;
		public Text amount;
		public Text dt;

		public Sprite returnIcon;
		public Sprite razziaIcon;
		public Sprite patrolIcon;

		private GetTransports.TransportEntry _data;
		private string _type;

		private Color _successColor = new Color32 (235, 235, 235, 255);
		private Color _razziaColor = new Color32 (195, 95, 95, 255);

		public void SetData(GetTransports.TransportEntry data, string type) {
			_data = data;
			_type = type;

			SetIcon ();
			SetAmount ();
			SetMessage ();
			SetDate ();
		}

		private void SetIcon() {
			// Arrival and unload show a building icon looked up by name, "<type>Transport" or
			// "<type>Depot", once resources load; any result not matched below falls back to the
			// razzia icon.
			if (_data.result == "arrival") {
				ResourceHolder.LoadResourceEvent += delegate(ResourceHolder res) {
					Sprite sprite;
					if (res.buildingIconsNamed.TryGetValue (string.Format ("{0}Transport", _type), out sprite)) {
						resultIcon.sprite = sprite;
					}
				};
			} else if (_data.result == "unload") {
				ResourceHolder.LoadResourceEvent += delegate(ResourceHolder res) {
					Sprite sprite;
					if (res.buildingIconsNamed.TryGetValue (string.Format ("{0}Depot", _type), out sprite)) {
						resultIcon.sprite = sprite;
					}
				};
			} else if (_data.result == "return") {
				resultIcon.sprite = returnIcon;
			} else if (_data.result == "patrol") {
				resultIcon.sprite = patrolIcon;
			} else {
				resultIcon.sprite = razziaIcon;
			}

			// Arrival and return icons are turned around, and all others face the default way.
			resultIcon.transform.rotation = (_data.result == "arrival" || _data.result == "return" ? new Quaternion (0, 180, 0, 0) : Quaternion.identity);
		}

		private void SetAmount() {
			amount.color = (_data.result == "razzia" || _data.result == "patrol") ? _razziaColor : _successColor;
			// Losses from razzia and patrol get a minus sign and the red color, so 250 lost reads
			// "-250".
			amount.text = (_data.result == "razzia" || _data.result == "patrol" ? "-" : string.Empty) + _data.amount;
		}

		private void SetMessage() {
			resultText.text = Models.i18n.Get ("outpost.list.result." + _data.result);
		}

		private void SetDate() {
			// The stored time is converted to local time before formatting.
			dt.text = Utilities.GetNaturalTime (_data.dt.ToLocalTime ());
		}

	}

}
