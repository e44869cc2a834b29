/*
 * Orients this object toward the world origin on Awake and points it at a target on request,
 * placing the arrow halfway along the distance.
 */
using UnityEngine;

public class BurnSetUp : Models.GameStatusListenerMonoBehaviour {

	public Transform arrow;
	void Awake() {

		Vector3 Middlle = Vector3.zero;

		transform.LookAt(Middlle, Vector3.up);
		// Both turns are in local space and applied after LookAt, so their order matters.
		transform.Rotate (new Vector3(-90, 0, 0));
		transform.Rotate (new Vector3(0, -90, 0));

		SetupGameStatusListener ();
	}

	public void LookToCountry(Vector3 target){

		transform.LookAt (target, transform.up);
		arrow.localPosition = new Vector3 (0, 1f,0);
		float translationBy = (transform.position - target).magnitude;
		// Moves the arrow along its own x axis by half the distance, so a target 10 units away
		// shifts it 5 units.
		arrow.Translate (new Vector3 (translationBy * 0.5f, 0, 0));
	}

	override public void HandleGameStateReset (){}
	override public void HandleGameStateStopped(){}
}
