/*
 * Drives one booster toggle button. Init and Refresh take the charge count from the user model and
 * the active flag from the town's defense boosters, and RefreshDisplay then shows exactly one of
 * three state objects. A short press with charges toggles the booster. A press held past half a
 * second, or any press with no charges, asks the owning BoosterController to open the booster
 * page. Each toggle raises the static Changed event, and dirty reports when the local choice
 * differs from the town model.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using drataVio.models;
using static drataVio.models.Constants;

namespace prefabs
{
	public class BoosterButtonController : MonoBehaviour
	{
		#region events

		public static event OnBoosterChange Changed;
		public delegate void OnBoosterChange();
		#endregion

		public GameObject       buyableState;
		public GameObject       countState;
		public GameObject       activeState;
		public Text             countText;

		private BoosterController _controller;
		private BoosterItem _booster;
		private bool            _active;
		private int             _charges;
		private float           _clickTimer;
		private bool            _pointerDown;

		/// <summary>
		/// True when the local toggle no longer matches whether the town lists this booster type
		/// among its defense boosters.
		/// </summary>
		public bool dirty
		{
			get{
				return !(_active == drataVio.models.Models.town.defenseBoosters.Contains(_booster.type)); // different than the model but still...
			}
		}

		public bool active 		{ get { return _active; } }

		public void Init(BoosterController controller, BoosterItem booster)
		{
			_controller = controller;
			_booster = booster;

			Models.user.boosterItems.TryGetValue(booster.type, out _charges);
			_active = Models.town.defenseBoosters.Contains(booster.type);
			// A booster with no charges cannot be used, so an active flag from the town is
			// overridden locally.
			if(_charges == 0 && _active)
			{
				Debug.LogError("town and user models are out of sync - charges = " + _charges + ", active = " + _active);
				_active = false;
			}
			RefreshDisplay();
		}

		public void Refresh()
		{
			Models.user.boosterItems.TryGetValue(_booster.type, out _charges);
			if(_charges == 0)
			{
				_active = false;
			}
			RefreshDisplay();
		}

		private void RefreshDisplay()
		{
			countText.text = "" + _charges;

			// Active wins over owned charges, which win over buyable; for example, 2 charges while
			// inactive shows countState.
			if(_active)
			{
				buyableState.SetActive(false);
				countState.SetActive(false);
				activeState.SetActive(true);
			}
			else if(_charges > 0)
			{
				activeState.SetActive(false);
				buyableState.SetActive(false);
				countState.SetActive(true);
			}
			else
			{
				activeState.SetActive(false);
				countState.SetActive(false);
				buyableState.SetActive(true);
			}
		}

		public void OnClick()
		{
			if(_charges >= 1)
			{
				_active = !_active;
				RefreshDisplay();
				if(_active)
				{
					Dialog.Show(_booster.title, _booster.description);
				}
				FireChange();
			}
			else
			{
				_controller.OnBoosterButtonOpenPage(_booster);
			}
		}

		public void OnPointerDown()
		{
			_clickTimer = Time.time;
			_pointerDown = true;
		}

		private void Update()
		{
			if(_pointerDown && (Time.time - _clickTimer > 0.5f)){
				_controller.OnBoosterButtonOpenPage(_booster);
				_pointerDown = false;
			}
		}

		public void OnPointerUp()
		{
			if(!_pointerDown)
			{
				return;
			}
			OnClick();
			_pointerDown = false;
		}

		private void FireChange()
		{
			if(Changed != null)
			{
				Changed();
			}
		}
	}
}
