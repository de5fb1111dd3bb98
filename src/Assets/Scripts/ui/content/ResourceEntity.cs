using UnityEngine;
using UnityEngine.UI;
using drataVio.core;

namespace prefabs {
	/// <summary>
	/// One resource amount (loot, reward) with its icon; signed values show their sign.
	/// </summary>
	public class ResourceEntity : MonoBehaviour {
		public Text amount;

		public void SetValue(int value, bool signed = false) {
			amount.text = value.ShortNum(signed);
		}
	}
}
