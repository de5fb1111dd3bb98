/*
 * Wraps the sibling Image, exposing its sprite and dimming it to 20% alpha when unavailable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitImage:MonoBehaviour {
	private Image _image;

	public Sprite sprite {
		get { return _image.sprite; }
		set { _image.sprite = value; }
	}

	void Awake() {
		_image = GetComponent<Image>();
	}

	public void SetAvailability(bool available) {
		Color col = _image.color;
		col.a = available ? 1 : 0.2f;
		_image.color = col;
	}
}
