/*
 * Destroys the animator's whole GameObject whenever the animator leaves this state.
 */
using UnityEngine;

public class DropPod_Destroy : StateMachineBehaviour {


	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		Destroy (animator.gameObject);
	}
}
