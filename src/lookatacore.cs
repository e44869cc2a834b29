/*
 * Aims the object at the world origin, either once on wake with two extra quarter turns, or every
 * frame with LookAt alone when updating is set.
 */
using UnityEngine;

public class lookatacore: MonoBehaviour{
	
public bool updating;

    void Awake() {
        if(!updating) {
            Vector3 _zero = Vector3.zero;
            transform.LookAt(_zero, Vector3.up);
            transform.Rotate(new Vector3(-90.0f, 0.0f, 0.0f));
            transform.Rotate(new Vector3(0.0f, -90.0f, 0.0f));
        }
	}
	// Update is called once per frame
	void Update () {
		if(updating) {
			transform.LookAt (Vector3.zero, Vector3.up);
		}
	}
}
