/*
 * Animator state behaviour for the shooting state. It replays the shot sound at the start of each
 * loop of the animation. Once the playback time it adds up reaches the end time computed by
 * UnitController.ShootAt, it calls ShootAnimationEnd. That time is summed from the differences of
 * animator.GetTime between updates. OnStateExit calls ShootAnimationEnd when it has not been
 * triggered yet, so the unit's shooting flag and callback are cleared even when the state is left
 * early.
 */
using UnityEngine;

namespace battle
{
	public class UnitShootStateMachine : StateMachineBehaviour
	{	
		public string unitType;
		
		// This script uses a bug from UnityEngine, which makes animator.GetTime return double-value while all OTHER functions use single-value.
		
		private int _loopCount;
		private bool _isAnimationEndTriggered;
		private float _animationEndTime;
		private double _lastUpdateAnimationTime;
		private double _animationPlaybackTime;
		
		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			_loopCount = 0;
			_isAnimationEndTriggered = false;
			_animationPlaybackTime = 0.0F;
			_lastUpdateAnimationTime = 0.0F;
			_animationEndTime = animator.GetComponent<UnitController> ().GetEndShootingTime();
			animator.GetComponent<UnitController> ().PlayShootSound ();
		}
		
		override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			double currentAnimatorTime = animator.GetTime ();
			
			// On the first update the current time becomes the baseline, so the first difference
			// is zero.
			if(_lastUpdateAnimationTime == 0.0F) {
				_lastUpdateAnimationTime = currentAnimatorTime;
			}

			// The integer part of normalizedTime counts finished loops; each increase starts a new
			// loop, which replays the sound and resets the end trigger.
			if(_loopCount < (int)stateInfo.normalizedTime) {
				_loopCount = (int)stateInfo.normalizedTime;
				_isAnimationEndTriggered = false;
				animator.GetComponent<UnitController> ().PlayShootSound ();
			}
			
			_animationPlaybackTime += currentAnimatorTime - _lastUpdateAnimationTime;
			_lastUpdateAnimationTime = currentAnimatorTime;

			// Example: with an end time of 3.21, this fires on the first update where the summed
			// time reaches 3.21 s.
			if(!_isAnimationEndTriggered && _animationPlaybackTime >= _animationEndTime) {
				_isAnimationEndTriggered = true;
				animator.GetComponent<UnitController> ().ShootAnimationEnd ();
			}
		}
		
		override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(!_isAnimationEndTriggered) {
				animator.GetComponent<UnitController> ().ShootAnimationEnd ();
			}
		}
	}
}
