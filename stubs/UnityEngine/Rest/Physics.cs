// Stand-in for Unity's engine (UnityEngine): Physics raycasts against colliders taken as spheres, RaycastHit, Collider, MeshCollider, SphereCollider.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        // Stand-in hook: every collider is hit as a sphere of this radius (world units, scaled by lossyScale.x).
        public float radius = 0.5f;
    }

    public class MeshCollider : Collider { }

    public class SphereCollider : Collider { }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Vector2 textureCoord { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit h in RaycastAll(ray, maxDistance, layerMask))
                if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
            return found;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            Vector3 o = ray.origin, d = ray.direction.normalized;
            foreach (Collider col in Object.FindObjectsOfType<Collider>())
            {
                if (!col.enabled || (layerMask & (1 << col.gameObject.layer)) == 0) continue;
                Vector3 c = col.transform.position;
                float r = col.radius * col.transform.lossyScale.x;
                Vector3 oc = o - c;
                float b = oc.x * d.x + oc.y * d.y + oc.z * d.z;
                float disc = b * b - (oc.x * oc.x + oc.y * oc.y + oc.z * oc.z - r * r);
                if (disc < 0) continue;
                // Only the entry point counts: a ray starting inside a collider does not hit it, as in Unity;
                // one starting on its surface (within float rounding) does.
                float t = -b - (float)Math.Sqrt(disc);
                if (t < -1e-4f * r || t > maxDistance) continue;
                Vector3 p = o + d * t;
                Vector3 l = col.transform.InverseTransformPoint(p).normalized;
                hits.Add(new RaycastHit
                {
                    point = p, normal = (p - c) / r, distance = t, collider = col,
                    textureCoord = new Vector2(0.5f + (float)(Math.Atan2(l.z, l.x) / (2 * Math.PI)), 0.5f + (float)(Math.Asin(Math.Max(-1f, Math.Min(1f, l.y))) / Math.PI))
                });
            }
            return hits.ToArray();
        }
    }
}
