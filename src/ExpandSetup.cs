/*
 * Turns the object toward the world origin on wake, and can later face it toward a target point
 * while pushing its arrow halfway there along the arrow's own x axis.
 */
using UnityEngine;
using Models;

public class ExpandSetup : MonoBehaviour {
	
	public Transform arrow;
	
	// Use this for initialization
	void Awake () {
		Vector3 _zero = Vector3.zero;
		transform.LookAt(_zero, Vector3.up);
        transform.Rotate(new Vector3(-90.0f, 0.0f, 0.0f));
        transform.Rotate(new Vector3(0.0f, -90.0f, 0.0f));
	}
	
	public void LookToCountry(Vector3 target){
		transform.LookAt (target, transform.up);
		arrow.localPosition = new Vector3(0, 1, 0);
		float dist = (transform.position - target).magnitude;
		arrow.Translate (new Vector3 (dist*.5f,0f,0f));
		
	}
}
