using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Easing through an AnimationCurve.
    /// </summary>
    public static class Ease
    {
        /// <summary>
        /// Maps the curve's value at t from 0..1 onto from..to; a curve leaving 0..1 overshoots
        /// the range the same way.
        /// </summary>
        public static float GetEase(AnimationCurve curve, float t, float from, float to)
        {
            return from + (to - from) * curve.Evaluate(t);
        }
    }
}
