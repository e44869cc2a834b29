using UnityEngine;

/// <summary>
/// A range line drawn on the globe; ringadjuster holds them.
/// </summary>
public class SphereLinerenderer : MonoBehaviour {
}
