/*
 * Pairs a UI Toggle with a group rank number and passes isOn and interactable straight through to
 * that toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.models;
using drataVio.models.profiles;

public class RankToggle : MonoBehaviour {
	public Toggle toggle;
	public int rank;
	public bool isOn {
		get { return this.toggle.isOn; }
		set { this.toggle.isOn = value; }
	}
	public bool interactable {
		get { return this.toggle.interactable; }
		set { this.toggle.interactable = value; }
	}
}
