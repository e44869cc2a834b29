// Stand-in for Unity's engine (UnityEngine): Camera with a perspective projection over the whole screen.
namespace UnityEngine
{
    public enum DepthTextureMode { None = 0, Depth = 1 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        /// <summary>
        /// In this stub, setting this only stores the value. In Unity, Depth makes the camera
        /// render a depth texture that shaders can sample.
        /// </summary>
        public DepthTextureMode depthTextureMode { get; set; }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        float TanHalfFov { get { return (float)System.Math.Tan(fieldOfView * System.Math.PI / 360.0); } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float t = TanHalfFov;
            Vector3 local = new Vector3((2f * position.x / Screen.width - 1f) * t * aspect * position.z,
                                        (2f * position.y / Screen.height - 1f) * t * position.z, position.z);
            return transform.position + transform.TransformDirection(local);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformDirection(position - transform.position);
            float t = TanHalfFov;
            return new Vector3((local.x / (local.z * t * aspect) + 1f) * 0.5f * Screen.width,
                               (local.y / (local.z * t) + 1f) * 0.5f * Screen.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, (origin - transform.position).normalized);
        }
    }
}
