/*
 * Shows one unit's training card: title, icon, skinned image, unlock hint, lock state and three
 * bonus values, with changed values colored. The type comes from the inspector or the GameObject's
 * name. Every type-related field is re-read from the constants on each refresh. Clicking an
 * unlocked card asks the parent training window to select it.
 */
using scene;
using scene.audio;
using UnityEngine;
using UnityEngine.UI;

using drataVio.models;
using static drataVio.models.Town;

namespace prefabs
{
	public class TrainingUnit : MonoBehaviour
	{
		public Training parent;

		public CanvasGroup unit;
		public GameObject locked;
		public Text unlockHint;

		public Text title;
		public Image icon;
		public Image image;
		public Text powerBonus;
		public Text healthBonus;
		public Text medEvacBonus;

		public string type;

		/// <summary>
		/// Last local training shown, kept between refreshes so a call that passes only the saved
		/// training still shows pending edits.
		/// </summary>
		private UnitTraining _currentTraining;

		private Color _dirtyColor = new Color32(0, 170, 61, 255);
		private Color _defaultColor = new Color32(235, 235, 235, 255);

		private void Awake()
		{
			// Without an inspector type, the GameObject's name is used as the unit type key.
			if (string.IsNullOrEmpty(type))
			{
				SetUnitType(gameObject.name);
			}
		}

		public void SetUnitType(string unitType = null)
		{
			if ( ! string.IsNullOrEmpty(unitType))
			{
				type = unitType;
			}

			SetTypeRelatedStuff();
		}

		private void SetTypeRelatedStuff()
		{
			SetTitle();
			SetIcon();
			SetImage();
			SetUnlockHint();
			SetAvailability();
		}

		public void Refresh(UnitTraining baseTraining, UnitTraining currentTraining = null)
		{
			SetTypeRelatedStuff();

			// A null currentTraining keeps the previous one; with none yet, the saved training is
			// shown, so nothing appears changed.
			if (currentTraining != null) {
				_currentTraining = currentTraining;
			}

			if (_currentTraining == null) {
				_currentTraining = baseTraining;
			}

			SetBonuses(_currentTraining);
			SetDirtyStates(baseTraining, _currentTraining);
		}

		private void SetTitle()
		{
			title.text = Models.con.units[type].GetTitle();
		}

		private void SetIcon()
		{
			icon.sprite = Models.con.units[type].typeIcon;
		}

		private void SetImage()
		{
			Constants.SkinItem skin = Models.con.skinItems[Models.user.currentSkin];

			// The sprite is assigned inside the callback passed to GetSkinnedImage, not from a
			// return value.
			Models.con.units[type].GetSkinnedImage(skin, delegate(Sprite unitImage)
			{
				image.sprite = unitImage;
			});
		}

		private void SetBonuses(UnitTraining training)
		{
			powerBonus.text = training.power > 0
				? "+" + training.power.ToString("N0") + "%"
				: "--";
			healthBonus.text = training.health > 0
				? "+" + training.health.ToString("N0") + "%"
				: "--";
			medEvacBonus.text = training.medEvac > 0
				? "+" + training.medEvac.ToString("N0") + "%"
				: "--";
		}

		private void SetUnlockHint()
		{
			string main = Models.i18n.Get("building.main.name");
			int level = Models.con.units[type].mainLevel;

			unlockHint.text = Models.i18n.Get("training.unlockHint", "building", main.Color("#01ADEF"), "level", level.ToString().Color("#00AA3D"));
		}

		private void SetAvailability()
		{
			bool available = Models.con.units[type].IsUnlocked();

			locked.SetActive( ! available);
			// Locked units are faded to 0.2 alpha and show the lock overlay.
			unit.alpha = available ? 1f : 0.2f;
		}

		private void SetDirtyStates(UnitTraining baseTraining, UnitTraining currentTraining)
		{
			// Each bonus is colored on its own: the dirty color where the local and saved values
			// differ, the default color otherwise.
			if (baseTraining.power != currentTraining.power)
			{
				powerBonus.color = _dirtyColor;
			}
			else
			{
				powerBonus.color = _defaultColor;
			}

			if (baseTraining.health != currentTraining.health)
			{
				healthBonus.color = _dirtyColor;
			}
			else
			{
				healthBonus.color = _defaultColor;
			}

			if (baseTraining.medEvac != currentTraining.medEvac)
			{
				medEvacBonus.color = _dirtyColor;
			}
			else
			{
				medEvacBonus.color = _defaultColor;
			}
		}

		public void CopyFrom(TrainingUnit unit)
		{
			type = unit.type;
		}

		public void OnClick()
		{
			// Clicks do nothing without a parent window or while the unit is locked.
			if (parent == null || ! Models.con.units[type].IsUnlocked())
				return;

			Sound.BUTTON.Play();
			parent.ActivateUnit(this);
		}
	}
}
