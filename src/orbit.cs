using UnityEngine;

public class orbit: MonoBehaviour {
	
	public float rotationSpeed = 5F;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Unscaled time keeps the spin rate independent of game speed, also while paused.
		transform.Rotate (0F, rotationSpeed * Time.unscaledDeltaTime, 0F);
	}
}
