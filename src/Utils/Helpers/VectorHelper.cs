using UnityEngine;

namespace Utils.Helpers
{
    public static class VectorHelper
    {
        /// <summary>
        /// Radius, azimuth in the x-z plane measured from +x towards +z, and elevation above that
        /// plane; both angles in radians.
        /// </summary>
        public static void CartesianToSpherical(Vector3 cartCoords, out float outRadius, out float outPolar, out float outElevation)
        {
            outRadius = cartCoords.magnitude;
            outPolar = (float)System.Math.Atan2(cartCoords.z, cartCoords.x);
            outElevation = Mathf.Asin(cartCoords.y / outRadius);
        }
    }
}
