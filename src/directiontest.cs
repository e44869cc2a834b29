using UnityEngine;

public class directiontest: MonoBehaviour{

public Transform rockettarget;
public Vector3 initialup;
	

	// Use this for initialization
	void Start () {
		// The up vector is captured once so later LookAt calls keep a fixed roll.
		initialup = transform.up;
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.LookAt(rockettarget.position, initialup);
			
	}
}
