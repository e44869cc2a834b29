using UnityEngine;

/// <summary>
/// Removes its object deadtime seconds after the object starts.
/// </summary>
public class DestroyTimed : MonoBehaviour
{
    public float deadtime = 45f;

    void Start()
    {
        Destroy(gameObject, deadtime);
    }
}
