/*
 * Drives one soldier on the battlefield: NavMeshAgent movement, Animator flags for running,
 * shooting and dead, sounds, a UI container that faces the camera, and a group patch texture.
 * RunToPosition starts a move, and Update watches the agent; on arrival it clears running and
 * raises OnDestinationReached. ShootAt computes when shooting should end and sets the shooting
 * flag. UnitShootStateMachine reads that time through GetEndShootingTime and calls
 * ShootAnimationEnd, which clears the flag and runs the callback given to ShootAt. The model's
 * AmountChanged event switches the unit to dead when its amount becomes exactly zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using drataVio.core;
using drataVio.models;
using drataVio.models.profiles;
using scene;
using drataVio.models.types;

namespace battle
{
	public class UnitController : MonoBehaviour
	{
		/// <summary>
		/// The hashes are computed once per instance, so Animator.SetBool does not look up strings.
		/// </summary>
		public readonly int ANIMATOR_DEAD = Animator.StringToHash("dead");
		public readonly int ANIMATOR_SHOOTING = Animator.StringToHash("shooting");
		public readonly int ANIMATOR_RUNNING = Animator.StringToHash("running");

		// Dictionary with amount of time, that is possible to loop shooting animation.
		// I.e. "assault" animation has time 2.61 (from 0 to 2.61 seconds), when it could be loop in 2.1 seconds.
		public static readonly Dictionary<string, float> lastShootTime = new Dictionary<string, float>()
		{
			{ "assault", 1.11f },
			{ "engineer", 0.01f },
			{ "recon", 0.2f },
			{ "specops", 1.05f },
			{ "support", 0.21f },
			{ "trooper", 1.17f }
		};

		/// <summary>
		/// Length in seconds of one shooting loop per battle unit type; ShootAt rounds the
		/// requested shooting time down to whole loops of this length.
		/// </summary>
		public static readonly Dictionary<string, float> shootLoopTime = new Dictionary<string, float>()
		{
			{ "assault", 2.1f },
			{ "engineer", 1.04f },
			{ "recon", 1.14f },
			{ "specops", 2.1f },
			{ "support", 1.15f },
			{ "trooper", 2.15f }
		};
		
		public delegate void DestinationReached(UnitController unit);
		public delegate void EndShooting();

		public event DestinationReached OnDestinationReached;
		
		/// <summary>
		/// Extra distance beyond the stopping distance at which the stopping phase starts, so the
		/// running animation ends just before arrival.
		/// </summary>
		private const float STOP_RUNNING_OFFSET = 0.2f;
		/// <summary>
		/// Rotation progress gained per second, so every turn takes about 1 / 0.6 ≈ 1.67 s,
		/// whatever the angle.
		/// </summary>
		private const float ROTATION_SPEED = 0.6f;
		
		public GameObject shadow;
		public GameObject uiContainer;
		public Animator animator;
		public NavMeshAgent navMeshAgent;
		public AudioSource shootingAudioSource;
		public AudioSource runAudioSource;
		public AudioSource deadAudioSource;
		public SkinnedMeshRenderer meshRenderer;
		
		public PositionController position { get; private set; }
		public BattleUnitModel model { get; private set; }
		public UnitUiController ui { 
			get { return _ui; }
			private set { _ui = value; }
		}
		
		public bool rotating  { get; private set; }
		public bool running   { get; private set; }
		public bool stopping  { get; private set; }
		public bool shooting  { get; private set; }
		public bool dead      { get; private set; }

		private Camera _camera;
		private UnitUiController _ui;
		private bool _animationSound;
		
		private float _endShootTime;
		private EndShooting _endShootingDelegate;
		
		public void SetData(PositionController position, BattleUnitModel model)
		{
			this.position = position;
			this.model = model;
			UpdateAnimator();
			
			model.AmountChanged += (sender, e) => {
				// Only an exact zero kills the unit; every movement and shooting flag is cleared
				// and the path reset, so the dead animation plays in place.
				if(e.newAmount == 0) {
					dead = true;
					running = false;
					shooting = false;
					rotating = false;
					stopping = false;
					UpdateAnimator();
					navMeshAgent.ResetPath();
				}
			};

			// Caches the sound setting and follows its changes; OnDestroy removes the handler so
			// the setting stops calling a destroyed unit.
			_animationSound = Settings.SOUND.IsEnabled();
			Settings.SOUND.Changed += OnSoundChanged;
		}

		private void OnSoundChanged(bool isEnabled)
		{
			_animationSound = isEnabled;
		}

		private void OnDestroy()
		{
			Settings.SOUND.Changed -= OnSoundChanged;
		}
		
		public void ChangePosition(PositionController position, bool runToNewPosition = true)
		{
			this.position = position;
			// With runToNewPosition false only the target slot changes, and the unit stays where
			// it is until RunToCurrentPosition is called.
			if(runToNewPosition) {
				RunToPosition(this.position.transform.position);
			}
		}
		
		public void RunToCurrentPosition()
		{
			RunToPosition(position.transform.position);
		}

        /// <summary>
		/// Checks to see if the unit should be playing the attack or target move animation
		/// </summary>
		/// <returns><c>true</c>, if the unit is on its target position, <c>false</c> otherwise.</returns>
		public bool IsOnTargetPosition()
		{
            return Vector3.Distance(transform.position, position.transform.position) <= navMeshAgent.stoppingDistance;
	    }
		
		public void SetRotationToTargetPosition()
		{
            Vector3 diff = position.transform.position - transform.position;
            transform.rotation = Quaternion.LookRotation(diff);
	    }
		
		public UnitUiController SetDisplayUi(UnitUiController uiPrefab)
		{
			// Keeps a single UI instance per unit by destroying the previous one.
			if(_ui != null) Destroy(_ui.gameObject);
			return _ui = uiContainer.AddInstance<UnitUiController>(uiPrefab.gameObject, false);
		}
		
		public void SetGroupPatch(IGroupProfile group)
		{
			// Renderer.materials returns per-renderer instances whose names Unity ends with "
			// (Instance)", so the patch material is found by that name.
			Material instanceMaterial = Array.Find(meshRenderer.materials, e => e.name == "groupPatch (Instance)");

			if(instanceMaterial == null)
			{
				Debug.Log ("fuck");
				return;
			}
			
			if(group == null)
			{
				// The textures are applied when ResourceHolder.LoadResourceEvent fires; without a
				// group, all three layers get the empty patch.
				ResourceHolder.LoadResourceEvent += delegate(ResourceHolder resources) {
					instanceMaterial.SetTexture("_background", resources.patchEmpty);
					instanceMaterial.SetTexture("_middle", resources.patchEmpty);
					instanceMaterial.SetTexture("_foreground", resources.patchEmpty);
				};
				
				return;
			}
			
			// group.image holds three dot-separated integers, for background, middle and
			// foreground; for example, "3.1.7" gives 3, 1 and 7. A part that is not a number makes
			// int.Parse throw, and fewer than three parts make the index throw.
			var split = group.image.Split(new [] { '.' });
			int background = int.Parse(split[0]);
			int middle = int.Parse(split[1]);
			int foreground = int.Parse(split[2]);
			
			ResourceHolder.LoadResourceEvent += delegate(ResourceHolder resources) {
				Texture2D texture;
				// An ID with no matching texture leaves that layer unchanged.
				if(resources.patchBackgroundNamed.TryGetValue(background, out texture))
				{
					instanceMaterial.SetTexture("_background", texture);
				}

				if(resources.patchMiddleNamed.TryGetValue(middle, out texture))
				{
					instanceMaterial.SetTexture("_middle", texture);
				}

				if(resources.patchForegroundNamed.TryGetValue(foreground, out texture))
				{
					instanceMaterial.SetTexture("_foreground", texture);
				}
            };
		}

		public void RotateUiToCamera(Camera camera)
		{
			_camera = camera;
			UpdateUiRotation();
		}
		
		private void UpdateUiRotation()
		{
			if(_camera)
			{
				// LookAt toward a point one unit along the camera's back direction turns the
				// container's forward to match it; with the camera's up vector, the UI lies
				// parallel to the screen.
				Vector3 forwardVector = uiContainer.transform.position + _camera.transform.rotation * Vector3.back;
				Vector3 upVector = _camera.transform.rotation * Vector3.up;
				uiContainer.transform.LookAt(forwardVector, upVector);
			}
		}
		
		public void SetWorldPosition(Vector3 pos)
		{
			// Warp moves the agent at once without a path and leaves running unchanged, so Update
			// ignores the move.
			navMeshAgent.Warp(pos);
		}
		
		public void RunToPosition (Vector3 pos)
		{
			// Within the stopping distance no path is set and running stays as it was, so this
			// call raises no OnDestinationReached.
			if(Vector3.Distance (pos, transform.position) <= navMeshAgent.stoppingDistance)
				return;
			
			navMeshAgent.SetDestination (pos);
			running = true;
			stopping = false;
			UpdateAnimator();
		}

		public void SetRotation(Quaternion q)
		{
			StartCoroutine(RotateCoroutine(q));
		}
		
		public IEnumerator ShootAt(UnitController unit, float shootTime, EndShooting endShooting)
		{
			while(shooting) yield return 0;
			// The turn runs as a separate coroutine, alongside the shooting.
			StartCoroutine(RotateCoroutine(Quaternion.LookRotation (unit.transform.position - transform.position)));

			_endShootingDelegate = endShooting;
			// Types not found in the table, such as defense units, are mapped to their battle unit
			// type first.
			string battleType = shootLoopTime.ContainsKey(model.type) ? model.type : Models.con.defenseUnit2battleUnit[model.type];
			float loopTime = shootLoopTime[battleType];
			float lastShoot = lastShootTime[battleType];
			// Example for assault with shootTime 5: floor(5 / 2.1) = 2 loops, 4.2 − (2.1 − 1.11) =
			// 3.21 s. A shootTime under one loop gives a negative time, so the state machine ends
			// the shooting on its first update.
			_endShootTime = Mathf.Floor(shootTime / loopTime) * loopTime - (loopTime - lastShoot);
			shooting = true;
			UpdateAnimator();
		}
		
		private IEnumerator RotateCoroutine(Quaternion rotation)
		{
			while(rotating) yield return 0;
			rotating = true;
			
			float rotationProgress = 0.0F;
			while(rotationProgress < 1.0F)
			{
				rotationProgress += ROTATION_SPEED * Time.deltaTime;
				// Each frame slerps from the already rotated value, which eases the turn out;
				// clamping to 1 lands the last frame exactly on the target.
				transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Math.Min(1.0F, rotationProgress));
				UpdateUiRotation();
				yield return 0;
			}
			
			rotating = false;
		}
		
		private void UpdateAnimator()
		{
			animator.SetBool(ANIMATOR_DEAD, dead);
			// The shooting animation plays only while not running, and running switches off once
			// stopping starts.
			animator.SetBool(ANIMATOR_SHOOTING, !running && shooting);
			animator.SetBool(ANIMATOR_RUNNING, running && !stopping);

			// The run sound starts only when sound is enabled, but it stops whenever running ends,
			// whatever the setting.
			if(running && _animationSound && !runAudioSource.isPlaying) {
				runAudioSource.Play();
			} else if(! running && runAudioSource.isPlaying) {
				runAudioSource.Stop();
			}
		}
		
		private void Update ()
		{
			// While the path is still pending, hasPath and remainingDistance do not yet describe
			// the new route.
			if(! running || navMeshAgent.pathPending)
				return;
			
			// Keeps the shadow under the unit at a fixed height of 0.002.
			shadow.transform.position = new Vector3(transform.position.x, 0.002F, transform.position.z);
			
			// A running unit with no path counts as arrived and is snapped onto its slot.
			if(! navMeshAgent.hasPath) {
				ProcessDestinationReached();
				navMeshAgent.Warp(position.transform.position);
			} else {
				if(_camera) UpdateUiRotation();
				
				// Two thresholds: with a stopping distance of 0.1, stopping starts at 0.3
				// remaining and arrival is processed at 0.1.
				if(navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance + STOP_RUNNING_OFFSET) {
					stopping = true;
					UpdateAnimator();
				}
				
				if(navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance) {
					ProcessDestinationReached();
				}
			}
		}
		
		private void ProcessDestinationReached()
		{
			running = false;
			stopping = false;
			UpdateAnimator();
			
			// Clears any off-mesh link and the path, so the agent stops moving after arrival.
			navMeshAgent.CompleteOffMeshLink();
			navMeshAgent.ResetPath();

			if(OnDestinationReached != null)
				OnDestinationReached(this);
		}
		
		public void ClearOnDestinationReached()
		{
			if(OnDestinationReached != null) {
				// GetInvocationList returns a copy, so removing handlers inside the loop does not
				// disturb it; afterwards no handler is left.
				foreach(DestinationReached handler in OnDestinationReached.GetInvocationList()) {
					OnDestinationReached -= handler;
				}
			}
		}
		
		/// <summary>
		/// Called by UnitDeadStateMachine when the dead state is entered.
		/// </summary>
		public void DeadSoundStart()
		{
			if(_animationSound) deadAudioSource.Play();
		}
			
		public void PlayShootSound()
		{
			// Each loop restarts the shot sound from the beginning; it is stopped even when sound
			// is disabled.
			if(shootingAudioSource.isPlaying) shootingAudioSource.Stop();
			if(_animationSound) shootingAudioSource.Play();
		}
		
		public float GetEndShootingTime()
		{
			return _endShootTime;
		}
		
		public void ShootAnimationEnd()
		{
			shooting = false;
			UpdateAnimator();
			
			// The callback is cleared after it runs, so it runs once per ShootAt, whether the end
			// threshold or the state exit calls this method first.
			if(_endShootingDelegate != null) {
				_endShootingDelegate();
				_endShootingDelegate = null;
			}
		}
	}
}
