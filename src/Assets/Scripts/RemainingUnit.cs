/*
 * Shows one unit type's icon and a remaining/initial count, with both tinted by the unit's
 * outcome. The count text is hidden when the initial number is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.models;
using System;

public class RemainingUnit : MonoBehaviour {
	public Image unitIcon;
	public Text unitNumbers;

	public Color32 survivedColor;
	public Color32 killedColor;
	public Color32 naColor;

	public void SetData(String unitType, int initial, int remaining) {
		var color = GetUsedColor (initial, remaining);
		
		this.unitIcon.sprite = Models.con.units [unitType].typeIcon;
		this.unitIcon.color = color;

		this.unitNumbers.gameObject.SetActive (initial > 0);
		this.unitNumbers.text = remaining.ToString ("N0") + "/" + initial.ToString ("N0");
		this.unitNumbers.color = color;
	}
	
	private Color32 GetUsedColor(int initial, int remaining) {
		// Zero initial is checked before zero remaining. So 0/0 gets naColor, 0 of 5 gets
		// killedColor, and 3 of 5 gets survivedColor.
		return initial == 0 ? naColor :
			   remaining == 0 ? killedColor :
			   survivedColor;
	}
}
