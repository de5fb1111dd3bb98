using UnityEngine;
using UnityEngine.UI;
using drataVio.core;

namespace prefabs
{
	/// <summary>
	/// One requirement of an upgrade (money, time) beside its upgrade button; an amount the town lacks shows in the warning color.
	/// </summary>
	public class UpgradeResource : MonoBehaviour
	{
		public Text amount;

		private readonly Color _availableColor = new Color32(0xEB, 0xEB, 0xEB, 0xFF);
		private readonly Color _missingColor = new Color32(0xC3, 0x5F, 0x5F, 0xFF);

		/// <summary>
		/// The warning color appears only when available is below required; an equal amount counts
		/// as enough.
		/// </summary>
		public void SetValues(int required, int available)
		{
			amount.text = required.ShortNum();
			amount.color = available < required ? _missingColor : _availableColor;
		}

		public void SetTime(int seconds)
		{
			// A time requirement is never shown as missing.
			amount.text = Utilities.FormatTime(seconds);
			amount.color = _availableColor;
		}
	}
}
