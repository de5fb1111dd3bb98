/*
 * Plays the death sound, through the UnitController on the animator's GameObject, each time the
 * state this behaviour is attached to is entered.
 */
using UnityEngine;

namespace battle
{
	public class UnitDeadStateMachine : StateMachineBehaviour
	{
		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			animator.GetComponent<UnitController> ().DeadSoundStart();
		}
	}
}
