/*
 * Sets the tk2d platform in Awake to 4x, or to OverrideResolution when Override is on, and logs
 * the result on Start.
 */
using UnityEngine;

public class ToolKit2DInitalizer : MonoBehaviour {

	public bool Override;
	public string OverrideResolution;
	private string resolution = "1x";

	void Awake () {
		resolution = "4x";

		if(Override)
			resolution = OverrideResolution;

		tk2dSystem.CurrentPlatform = resolution;
	}

	void Start () {
		Debug.Log("Current tk2d-Resolution: " + tk2dSystem.CurrentPlatform);
	}
}
