using UnityEngine;
using LorreNix.PlatformPackage;

namespace MCT
{
    /// <summary>
    /// Handles data coming from the Force Platform
    /// </summary>
    public static class PlatformInputHandler
    {
        /// <summary>
        /// Get the displacements expressed in cm, for both feet. /!\ See code details
        /// </summary>
        /// <returns></returns>
        public static SideValues<Vector2> GetDisplacements_cm()
        {
            Vector2 platformSpace_cm = PlatformDimensions.singleSensorsCenters;
            return GetCOPsRelativeSpace().Map(axis => { return axis / 2f * platformSpace_cm; });
        }

        /// <summary>
        /// Get the lean angle
        /// </summary>
        /// <param name="displacementX">the displacement vector to lerp from</param>
        /// <param name="patientHeight">the height of the patient</param>
        /// <returns></returns>
        public static float GetLeanAngleX(float displacementX, float patientHeight)
        {
            return Mathf.Asin(displacementX / (patientHeight * patientCGEstimation)) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Get the lean angle
        /// </summary>
        /// <param name="displacementY">the displacement vector to lerp from</param>
        /// <param name="patientHeight">the height of the patient</param>
        /// <returns></returns>
        public static float GetLeanAngleY(float displacementY, float patientHeight)
        {
            return Mathf.Asin((displacementY + 0.14f * PlatformDimensions.singleSensorsCenters.y) / (patientHeight * patientCGEstimation)) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Get metrics from a CoP
        /// </summary>
        /// <param name="cops">CoP</param>
        /// <returns></returns>
        public static Vector2 GetDisplacementFromCOP(Vector2 cops)
        {
            Vector2 platformSpace_cm = PlatformDimensions.singleSensorsCenters;
            return cops / 2f * platformSpace_cm;
        }

        public static SideValues<Vector2> GetCOPsRelativeSpace()
        {
            Vector2? left = StaticVR_Manager.GetRawLeftCoP();
            Vector2? right = StaticVR_Manager.GetRawRightCoP();

            return (left.Value, right.Value);
        }

        private const float patientCGEstimation = 0.5527f;

        /// <summary>
        /// <see cref="Mathf.InverseLerp(float, float, float)"/> with no clamping
        /// at the edges
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="r"></param>
        /// <returns></returns>
        private static float InverseLerpUnclamped(float a, float b, float r)
        {
            if (b == a)
            {
                return 0;
            }

            return ((r) - a) / (b - a);
        }
    }
}
