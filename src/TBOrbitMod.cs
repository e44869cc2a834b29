using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Orbit camera around the globe at the origin: the camera sits distance units away at pitch and
/// yaw, looking at the origin. With smoothMotion it eases toward the Ideal values in real time,
/// so it still moves while the game is paused or slowed; without, it jumps to them.
/// </summary>
public class TBOrbitMod : MonoBehaviour, ISaveLoad {

    public float distance = 300f;
    public float pitch;
    public float yaw;

    public float IdealDistance = 300f;
    public float IdealPitch;
    public float IdealYaw;

    public bool smoothMotion = true;
    public float smoothZoomSpeed = 3f;
    public float smoothOrbitSpeed = 4f;

    public float shakeAmount = 2f;
    public float shakeDuration = 0.5f;
    private float shakeTime;

    void LateUpdate() {
        float step = Time.unscaledDeltaTime;
        if (smoothMotion) {
            distance = Mathf.Lerp(distance, IdealDistance, smoothZoomSpeed * step);
            pitch = Mathf.LerpAngle(pitch, IdealPitch, smoothOrbitSpeed * step);
            yaw = Mathf.LerpAngle(yaw, IdealYaw, smoothOrbitSpeed * step);
        } else {
            distance = IdealDistance;
            pitch = IdealPitch;
            yaw = IdealYaw;
        }
        transform.rotation = Quaternion.Euler(pitch, yaw, 0);
        transform.position = -distance * transform.forward;

        // A shake jitters the position, fading out over shakeDuration.
        if (shakeTime > 0) {
            shakeTime -= step;
            transform.position += new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f) * shakeAmount * (shakeTime / shakeDuration);
        }
    }

    public void Shake() {
        shakeTime = shakeDuration;
    }

    public void CopyFrom(TBOrbitMod other) {
        distance = other.distance;
        pitch = other.pitch;
        yaw = other.yaw;
        IdealDistance = other.IdealDistance;
        IdealPitch = other.IdealPitch;
        IdealYaw = other.IdealYaw;
    }

    /// <summary>
    /// Takes over the camera where it is (another script moved it while this one was off) and
    /// zooms smoothly to zoomDistance.
    /// </summary>
    public void EnableAndZoomTo(float zoomDistance) {
        if (!enabled) {
            distance = transform.position.magnitude;
            pitch = IdealPitch = transform.eulerAngles.x > 180f ? transform.eulerAngles.x - 360f : transform.eulerAngles.x;
            yaw = IdealYaw = transform.eulerAngles.y;
            enabled = true;
        }
        smoothMotion = true;
        IdealDistance = zoomDistance;
    }

    public void Save(SerializationInfo info) {
        info.AddValue("distance", distance);
        info.AddValue("pitch", pitch);
        info.AddValue("yaw", yaw);
    }

    /// <summary>
    /// Fills this instance with the saved view and returns it; SaveLoad copies it onto the camera.
    /// </summary>
    public object Load(SerializationInfo info) {
        distance = IdealDistance = info.GetSingle("distance");
        pitch = IdealPitch = info.GetSingle("pitch");
        yaw = IdealYaw = info.GetSingle("yaw");
        return this;
    }
}
