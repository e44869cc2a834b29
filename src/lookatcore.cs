/*
 * In the editor and in play, each Update turns every "temp"-tagged object to face target, with
 * world up as up.
 */
using UnityEngine;
[ExecuteInEditMode]
public class lookatcore : MonoBehaviour {
	
	public Transform[] turnedobjects;
	public Transform target;
	
	// Update is called once per frame
	public void Update () {
		GameObject[] objects = GameObject.FindGameObjectsWithTag("temp");
		foreach (GameObject object1 in objects)
		{
			object1.transform.LookAt(target.position, Vector3.up);
		}

	}
}
