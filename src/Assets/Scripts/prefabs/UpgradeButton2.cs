using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
	/// <summary>
	/// The upgrade / recruit / buy button of the build items and upgrade pages: a label, and a coin icon when the action costs coins.
	/// </summary>
	public class UpgradeButton2 : MonoBehaviour
	{
		public enum Style
		{
			DEFAULT,
			COINS
		}

		public Button button;
		public Text label;
		public GameObject coinIcon;

		/// <summary>
		/// Forwards to the button, so disabling the wrapper disables clicks.
		/// </summary>
		public bool interactable
		{
			get { return button.interactable; }
			set { button.interactable = value; }
		}

		/// <summary>
		/// Only COINS shows the coin icon; DEFAULT hides it.
		/// </summary>
		public void SetStyle(Style style)
		{
			coinIcon.SetActive(style == Style.COINS);
		}

		public void SetLabel(string text)
		{
			label.text = text;
		}
	}
}
