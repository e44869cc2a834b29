/*
 * On start, turns on depth texture rendering for the attached camera, leaving any mode already set
 * untouched.
 */
using UnityEngine;

[RequireComponent(typeof (UnityEngine.Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
  private void Start() => this.Set();

  private void Set()
  {
    if (this.GetComponent<UnityEngine.Camera>().depthTextureMode != DepthTextureMode.None)
      return;
    this.GetComponent<UnityEngine.Camera>().depthTextureMode = DepthTextureMode.Depth;
  }
}
