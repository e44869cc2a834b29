using UnityEngine;

/// <summary>
/// Turns the ring of credit lines while enabled; TextCreditsBuilder switches it on and off.
/// </summary>
public class CreditsRotate : MonoBehaviour {
    public float degreespersecond = 5f;

    void Update() {
        transform.Rotate(0, 0, degreespersecond * Time.deltaTime);
    }
}
