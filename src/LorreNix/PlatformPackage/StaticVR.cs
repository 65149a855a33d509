/*
 * Forwards centre-of-pressure, weight, device state and plate size queries to StaticVR_Manager. It
 * also derives a 3D centre-of-gravity point from the real centre of pressure and the patient's
 * height.
 */
using UnityEngine;
using LorreNix.FilePackage;

namespace LorreNix.PlatformPackage
{
    public static class StaticVR
    {
        public static Vector2 GetCoP()
        {
            return StaticVR_Manager.GetCoP();
        }

        public static Vector2 GetRealCoP()
        {
            return StaticVR_Manager.GetRealCoP();
        }

        public static Vector3 GetRealCoG(float patientHeight)
        {
            Vector2 cop = GetRealCoP();
            // Places the point on a sphere of radius 0.5527 × height, using the CoP for x and z
            // and the remaining height for y. For example, height 1.8 and CoP (0.1, 0) give y =
            // √(0.9898 − 0.01) ≈ 0.99. A CoP farther out than the radius gives NaN.
            return new Vector3(cop.x, Mathf.Sqrt(Mathf.Pow(patientHeight * 0.5527f, 2) - Mathf.Pow(cop.magnitude, 2)), cop.y);
        }

        public static float GetWeight()
        {
            return StaticVR_Manager.GetWeight();
        }

        public static bool HasConsistentWeight()
        {
            // Inverts the manager's inconsistency check, so true means the weight is consistent.
            return !StaticVR_Manager.InconsistantWeight();
        }

        public static bool IsFound()
        {
            return StaticVR_Manager.IsFound();
        }

        public static bool IsReady()
        {
            return StaticVR_Manager.IsReady();
        }

        public static Vector2 GetSize()
        {
            // Returns Vector2.zero when no force plate device is set.
            return StaticVR_Manager.CurrentForcePlateDevice?.GetSize() ?? Vector2.zero;
        }
    }
}
