using UnityEngine;

/// <summary>
/// Empty component with no behaviour beyond the Unity lifecycle stubs.
/// </summary>
public class gesturestest : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		
	}
}
