using UnityEngine;

public class orbit: MonoBehaviour {
	
	public float rotationSpeed = 5F;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Dividing by timeScale keeps the spin rate independent of game speed; a timeScale of zero
		// makes this divide by zero.
		transform.Rotate (0F, rotationSpeed * Time.deltaTime / Time.timeScale, 0F);
	}
}
