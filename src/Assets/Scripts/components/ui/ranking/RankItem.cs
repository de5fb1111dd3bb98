/*
 * One row of the rank list, showing a rank's number, icon and localized name. Rows alternate their
 * background by rank parity. The player's current rank can be switched to a green highlight and
 * back to its normal style.
 */
using drataVio.models;
using UnityEngine;
using UnityEngine.UI;

public class RankItem : MonoBehaviour
{
	public Text rankNumber;
	public Image rankIcon;
	public Text rankName;

	private int _rank;

	private static readonly Color32 _lightBgColor = new Color32(235, 235, 235, 16);
	private static readonly Color32 _lightNumberColor = new Color32(235, 235, 235, 64);
	private static readonly Color32 _lightTextColor = new Color32(235, 235, 235, 255);

	private static readonly Color32 _darkBgColor = new Color32(0, 0, 0, 0);
	private static readonly Color32 _darkNumberColor = new Color32(235, 235, 235, 64);
	private static readonly Color32 _darkTextColor = new Color32(235, 235, 235, 255);

	private static readonly Color32 _currentBgColor = new Color32(0, 170, 61, 255);
	private static readonly Color32 _currentNumberColor = new Color32(41, 40, 39, 64);
	private static readonly Color32 _currentTextColor = new Color32(41, 40, 39, 255);

	public void Init(int rank)
	{
		_rank = rank;

		rankNumber.text = rank.ToString();
		rankIcon.sprite = Models.con.GetRankSprite(rank);
		rankName.text = Models.i18n.Get("rank_" + rank);

		SetNormal();
	}

	public void SetCurrent()
	{
		// Needs an Image on the same GameObject, which serves as the row background.
		GetComponent<Image>().color = _currentBgColor;
		rankNumber.color = _currentNumberColor;
		rankName.color = _currentTextColor;
	}

	public void SetNormal()
	{
		// Odd ranks get a transparent background and even ranks a faint light one. The number and
		// text colours are equal in both cases, so only the background alternates.
		if (_rank % 2 == 1) {
			GetComponent<Image>().color = _darkBgColor;
			rankNumber.color = _darkNumberColor;
			rankName.color = _darkTextColor;
		} else {
			GetComponent<Image>().color = _lightBgColor;
			rankNumber.color = _lightNumberColor;
			rankName.color = _lightTextColor;
		}
	}
}
