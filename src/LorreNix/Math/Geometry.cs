/*
 * Holds line and vector helpers over plain slope/origin lines (y = slope·x + origin). They cover
 * least-squares fitting, a line's angle in radians, the distance from a point to a line, and
 * rotation about the origin or a centre. Ellipse chains them to orient and size confidence
 * ellipses.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LorreNix.Math
{
    public static class Geometry
    {
        /// <summary>
        /// Extraction des coefficients de régression linéaire (pente, origine)
        /// </summary>
        public static void GetLinearRegression(List<Vector2> data, out float slope, out float origin)
        {
            // Null or empty data yields slope 0 and origin 0 rather than dividing by a zero count.
            if (data == null || data.Count == 0)
            {
                slope = 0;
                origin = 0;
                return;
            }
            float somme_XY = Probability.Somme(data.Select(x => x.x * x.y).ToList());
            float somme_X = Probability.Somme(data.Select(x => x.x).ToList());
            float somme_X_2 = Probability.Somme(data.Select(x => x.x * x.x).ToList());
            float somme_Y = Probability.Somme(data.Select(x => x.y).ToList());

            // Uses the closed-form least-squares formula. For example, (0,0), (1,2), (2,4) give n
            // = 3, Σxy = 10, Σx = 3, Σx² = 5 and Σy = 6, so slope = (30−18)/(15−9) = 2 and origin
            // = (6−2·3)/3 = 0.
            slope = (data.Count * somme_XY - somme_X * somme_Y) / (data.Count * somme_X_2 - Mathf.Pow(somme_X, 2));
            origin = (somme_Y - slope * somme_X) / data.Count;
        }
        /// <summary>
        /// Extraction de l'inclinaison
        /// Since Y = f(x) then Unit.Y is up the (y) and Unit.X is right the (y = 1)
        /// In Radiants
        /// </summary>
        public static float GetLineTilt(float linearSlope)
        {
            // Infinite slopes map straight to ±90° in radians before any vector is built from
            // them.
            if (float.IsPositiveInfinity(linearSlope))
            {
                return 90 * Mathf.Deg2Rad;
            }
            else if (float.IsNegativeInfinity(linearSlope))
            {
                return -90 * Mathf.Deg2Rad;
            }
            // The direction (1, m) always points right, so the result lies strictly between −90°
            // and 90°; for example, m = 1 gives 45°, which is π/4.
            return (-Vector2.SignedAngle(new Vector2(1, linearSlope), Vector2.right)) * Mathf.Deg2Rad;
        }

        ///<summary>
        ///Distance entre un point et un droite
        ///</summary>
        public static float DistanceToLine(Vector2 point, float slope, float origin)
        {
            // Ax + By + C = 0
            float A = slope;
            // Rewrites y = m·x + c as m·x − y + c = 0 to use the standard point-to-line distance.
            float B = -1;
            float C = origin;

            // For example, the point (0,1) and the line y = 0 give |0 − 1 + 0| / √(0+1) = 1.
            return Mathf.Abs((A * point.x + B * point.y + C)) / Mathf.Sqrt(A * A + B * B);
        }

        //VectorUtils.Rotate
        //http://answers.unity3d.com/questions/14129/rotating-a-vector2-by-an-angle.html
        public static Vector2 Rotate(Vector2 v, float rad)
        {
            // Counter-clockwise rotation by the given radians, using the 2×2 rotation matrix.
            float sin = Mathf.Sin(rad);
            float cos = Mathf.Cos(rad);

            float tx = v.x;
            float ty = v.y;
            v.x = (cos * tx) - (sin * ty);
            v.y = (sin * tx) + (cos * ty);
            return v;
        }

        public static Vector2 RotateToward(Vector2 point, Vector2 center, float rad)
        {
            // Moves the point so the centre is the origin, rotates it, and moves it back.
            return Rotate(point - center, rad) + center;
        }
    }
}
