/*
 * Switches the town scene into one of three battle views (play, start, defense) and back again,
 * and keeps the 3D unit instances of a battle keyed by unit type. Each Show method hides all three
 * views and asks the camera for the battle view. In the callback of that camera call it shows the
 * town health bars and activates one view; ShowBattlePlay and ShowBattleStart also visit the
 * relevant town there. Hide destroys all units and clears every view. It then reads the flags
 * stored by the last ShowBattlePlay, ShowBattlePlayWithoutFade or ShowBattleStart call to return
 * either to the map or to the town. AddUnit, GetUnit and RemoveUnit share _units, so at most one
 * unit instance exists per unit type.
 */
using UnityEngine;
using System.Collections.Generic;

using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.profiles;
using static drataVio.models.Constants;
using drataVio.town;

using Assets.scripts.models;

using scene;
using scene.ui;
using audio = scene.audio;
using prefabs;

namespace battle
{
	public class BattleController : MonoBehaviour
	{
		/// <summary>
		/// AddUnit picks from unitNpcPrefabs for NPC and from unitPrefabs for PLAYER;
		/// GetUnitPrefabType maps a profile to one of these.
		/// </summary>
		public enum UnitPrefabType { NPC, PLAYER };

		public TownController townController;
		public Camera worldCamera;
		public battle.play.BattlePlayController battlePlay;
		public battle.start.BattleStartController battleStart;
		public battle.defense.BattleDefenseController battleDefense;
		public GameObject unitsContainer;
		/// <summary>
		/// Indexed by a unit type's position in Models.con.battleUnits, or in defenseUnits when the
		/// type is not found there, so the array order must match those lists.
		/// </summary>
		public GameObject[] unitPrefabs;
		public GameObject[] unitNpcPrefabs;
		public GameObject attackerSpawnPoint;
		public GameObject defenderSpawnPoint;

		/// <summary>
		/// Hide reads these flags to choose the return path; ShowBattleDefense does not set them,
		/// so after it Hide uses the flags of the previous Show call.
		/// </summary>
		private BattleReturnFlag _returnFlags;
		/// <summary>
		/// Keyed by BattleUnitModel.type, so two models with the same type resolve to the same
		/// UnitController.
		/// </summary>
		private Dictionary<string, UnitController> _units = new Dictionary<string, UnitController>();


		/// <summary>
		/// Every Show method calls this first, so only the view it activates later is visible;
		/// IsActive reads the same three active flags.
		/// </summary>
		private void HideViews()
		{
			battlePlay.gameObject.SetActive(false);
			battleStart.gameObject.SetActive(false);
			battleDefense.gameObject.SetActive(false);
		}

		public void ShowBattlePlay(int battleID, BattleReturnFlag returnFlags, ScreenFader.BlackFinishedDelegate blackFinishedDelegate = null, bool skipBlackFade = false)
		{
			// The battle info arrives through a callback and is passed to the overload that takes
			// a GetBattleInfo.Result, so nothing is shown until the request returns.
			new GetBattleInfo(battleID).Run(result =>
			{
				ShowBattlePlay(result, returnFlags, blackFinishedDelegate, skipBlackFade);

			});
		}


		/// <summary>
		/// Unlike ShowBattlePlay, switches the camera with a single SetView call and activates the
		/// view at once, with no PrepareTownForBattle; it hides the visit layer instead.
		/// </summary>
		public void ShowBattlePlayWithoutFade(GetBattleInfo.Result battle, BattleReturnFlag returnFlags)
		{
			_returnFlags = returnFlags;

			HideViews();
			
			townController.cameraController.SetView(CameraController.BATTLE);
			
			// Ignore everything we DON'T want to see during a battle (hide augmented menus/images/units)
			townController.cameraController.IgnoreLayer(CameraController.IGNORE_DURING_VISIT_LAYER);

			
			// Shows the Town Health Bars...
			GameController.instance.ShowTownSimple();


			battlePlay.gameObject.SetActive(true);
			battlePlay.SetData(battle);
		}

		public void ShowBattlePlay(GetBattleInfo.Result battle, BattleReturnFlag returnFlags, ScreenFader.BlackFinishedDelegate blackFinishedDelegate = null, bool skipBlackFade = false)
		{
			_returnFlags = returnFlags;

			HideViews();

            townController.cameraController.SetView(CameraController.TOWN, false);
			
			// All setup runs in the callback of this SetView call, so the play view receives its
			// data only after the camera transition reports back; skipBlackFade is passed straight
			// through to it.
			townController.cameraController.SetView(CameraController.BATTLE, true, () =>
			{
				if (blackFinishedDelegate != null)
				{
					blackFinishedDelegate();
				}

				// Shows the Town Health Bars...
				GameController.instance.ShowTownSimple();

				// Display the battle sector for the battle attacked
				PrepareTownForBattle(battle.defender);

				battlePlay.gameObject.SetActive(true);
				battlePlay.SetData(battle);
			}, skipBlackFade);
		}

		public void ShowBattleStart(BattleTargetModel target, BattleReturnFlag returnFlags)
		{
			_returnFlags = returnFlags;

			HideViews();

            townController.cameraController.SetView(CameraController.BATTLE, true, () =>
			{
					// Shows the Town Health Bars...
					GameController.instance.ShowTownSimple();

					// Turn culling off for these specific stages
					PrepareTownForBattle(target.profile);

					battleStart.gameObject.SetActive(true);
					// The start view also receives the return flags.
					battleStart.SetData(target, returnFlags);
			});
		}

		public void ShowBattleDefense() // Battle returns automatically to town after battle
		{
			HideViews();
			
			// The sound plays at once, before the camera transition; the defense view is only
			// activated in the callback and receives no data here.
			audio.Sound.WINDOW_OPEN.Play();

			townController.cameraController.SetView(CameraController.BATTLE, true, () =>
			{
					GameController.instance.ShowTownSimple();

					battleDefense.gameObject.SetActive(true);

					// Ignore invisible level 1, just defending town sector
					townController.cameraController.IgnoreLayer(CameraController.IGNORE_DURING_VISIT_LAYER);
			});
		}


		public void Hide(bool animateCamera = true)
		{
			RemoveAllUnits();
			battlePlay.Clear();
			battleDefense.Clear();
			battleStart.Clear();

			// Example: RETURN_TO_MAP | OPEN_REPORTS hides the views, exits the town and shows the
			// map, then opens the battle reports window.
			if ((_returnFlags & BattleReturnFlag.RETURN_TO_MAP) != 0)
			{
				HideViews();
				ResetTownFromBattle();
				GameController.instance.ShowMap();

				if ((_returnFlags & BattleReturnFlag.OPEN_REPORTS) != 0)
				{
					prefabs.Window.Show("battleReports");
				}
			}
			else
			{
				// On the town path the views stay active and the town is not exited until the
				// ShowTown callback runs.
				GameController.instance.ShowTown(true, animateCamera, () =>
				{
					HideViews();
					ResetTownFromBattle();

					if ((_returnFlags & BattleReturnFlag.OPEN_REPORTS) != 0)
					{
						prefabs.Window.Show("battleReports");
					}
				});
			}

			// Runs right away on both paths, without waiting for the ShowTown callback.
			UiController.overlay.feedback.Continue();
		}


		public UnitController GetUnit(BattleUnitModel unitModel)
		{
			UnitController unit;
			
			// Returns null when no unit of the model's type has been added.
			if (!_units.TryGetValue(unitModel.type, out unit))
				return null;
			
			return unit;
		}

		public UnitController AddUnit(UnitPrefabType type, BattleUnitModel unitModel)
		{
			UnitController unit;

			// A second call for the same type returns the existing instance without spawning or
			// moving it.
			if (_units.TryGetValue (unitModel.type, out unit))
				return unit;
			
			// Attack units are searched first and use the attacker spawn point; when none matches,
			// the defense units and the defender spawn point are used instead.
			int index = Models.con.battleUnits.FindIndex(e => e.type == unitModel.type);
			Vector3 spawnPoint = attackerSpawnPoint.transform.localPosition;
			
			if (index == -1) {
				index = Models.con.defenseUnits.FindIndex (e => e.type == unitModel.type);
				spawnPoint = defenderSpawnPoint.transform.localPosition;
			}
			
			GameObject prefab = (type == UnitPrefabType.NPC ? unitNpcPrefabs[index] : unitPrefabs[index]);			
			unit = unitsContainer.AddInstance<UnitController>(prefab);				        
			// Spreads the units diagonally by list index: index 2 sits on the spawn point, index 0
			// is shifted 0.16 back on x and z, and index 4 is shifted 0.16 forward.
			unit.SetWorldPosition (new Vector3(spawnPoint.x + (index - 2) * 0.08f, spawnPoint.y, spawnPoint.z + (index - 2) * 0.08f));
			_units.Add(unitModel.type, unit);
			
			return unit;
		}

		public void RemoveUnit(BattleUnitModel unitModel)
		{	
			UnitController unit;			
			
			if (!_units.TryGetValue(unitModel.type, out unit))
				return;

			Destroy(unit.gameObject);
			// The entry is removed at once, even though Destroy takes effect later, so a following
			// AddUnit for this type creates a fresh instance.
			_units.Remove(unitModel.type);
		}

		public void RemoveAllUnits()
		{
			// Destroy does not change _units, so the values can be enumerated here and the
			// dictionary cleared afterwards.
			foreach (UnitController unit in _units.Values) {
				Destroy(unit.gameObject);
			}
			
			_units.Clear();
		}


		public static UnitPrefabType GetUnitPrefabType(IProfile profile)
		{
			// Only an NpcProfile maps to NPC; every other profile, and null, maps to PLAYER.
			return (profile is NpcProfile ? UnitPrefabType.NPC : UnitPrefabType.PLAYER);
		}
		
		public bool IsActive()
		{
			return battlePlay.gameObject.activeSelf || battleStart.gameObject.activeSelf || battleDefense.gameObject.activeSelf;
		}

		private void PrepareTownForBattle(IProfile defender)
		{
            // A defender that is not IUserProfileable reaches VisitTown as null through the as
            // cast.
            townController.VisitTown(defender as IUserProfileable);
		}

		private void ResetTownFromBattle()
		{
			
			// Counterpart of the VisitTown call in PrepareTownForBattle.
			townController.ExitTown();
		}
	}
}
