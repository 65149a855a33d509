/*
 * Models a rotated ellipse by its semi-axes, centre and rotation in radians, with point sampling,
 * area and gizmo drawing. GetConfidenceEllipse fits one to 2D points. The centre is the mean of
 * the points. The major-axis direction comes from a linear regression, or from a regression on the
 * points turned 90° when the data lies near vertical. Each full axis length is twice the square
 * root of 4.6 times the variance of point distances: to a perpendicular line through the centre
 * for the length, and to the main line for the width.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LorreNix.Math
{
    [System.Serializable]
    public class Ellipse
    {
        public float A;
        public float B;
        public Vector2 Center;
        public float Rotation;

        /// <summary>
        /// Takes full length and width and stores halves, so length 4 and width 2 give A = 2 and B
        /// = 1.
        /// </summary>
        public Ellipse(Vector2 center, float length, float width, float rotation)
        {
            this.A = length / 2f;
            this.B = width / 2f;
            this.Center = center;
            this.Rotation = rotation;
        }

        /// <summary>
        /// The angle is a parametric angle in radians. The point (A·cos, B·sin) is rotated by
        /// Rotation and then moved to Center, so angle 0 gives Center + A·(cos Rotation, sin
        /// Rotation).
        /// </summary>
        public Vector2 GetCoordinatesFromAngle(float angle)
        {
            float x = A * Mathf.Cos(angle) * Mathf.Cos(Rotation) - B * Mathf.Sin(angle) * Mathf.Sin(Rotation) + Center.x;
            float y = A * Mathf.Cos(angle) * Mathf.Sin(Rotation) + B * Mathf.Sin(angle) * Mathf.Cos(Rotation) + Center.y;

            return new Vector2(x, y);
        }

        public float GetEllipseArea()
        {
            return Mathf.PI * A * B;
        }

        public void GizmosDrawEllipse(int points = 360)
        {
            // The step is in degrees and is converted to radians for each point. The default of
            // 360 points draws 1° segments, and the last segment ends back at the start.
            float step = 360f / points;
            float angle = 0;
            while (angle < 360)
            {
                Gizmos.DrawLine(GetCoordinatesFromAngle(angle * Mathf.Deg2Rad), GetCoordinatesFromAngle((angle + step) * Mathf.Deg2Rad));
                angle += step;
            }
        }

        private static float GetEllipseWidth_ConfidenceRegion90(List<Vector2> data, float mainLine_slope, float mainLine_origin)
        {
            return 2f * Mathf.Sqrt(4.6f * Probability.Variance(data.Select(x => Geometry.DistanceToLine(x, mainLine_slope, mainLine_origin)).ToList()));
        }

        private static float GetEllipseLength_ConfidenceRegion90(List<Vector2> data, float mainLine_slope, float mainLine_origin, Vector2 pivot)
        {
            // The perpendicular has slope −1/m and is anchored through the pivot, so the distances
            // to it measure spread along the main line.
            float perpendicularLine_slope = -1f / mainLine_slope;
            float perpendicularLine_origin = pivot.y - perpendicularLine_slope * pivot.x;

            return 2f * Mathf.Sqrt(4.6f * Probability.Variance(data.Select(x => Geometry.DistanceToLine(x, perpendicularLine_slope, perpendicularLine_origin)).ToList()));
        }

        public static Ellipse GetConfidenceEllipse(List<Vector2> data)
        {
            Vector2 ellipseCenter = Probability.Average(data);

            Geometry.GetLinearRegression(data, out float mainLine_slope, out float mainLine_origin);
            float mainLine_tilt = Geometry.GetLineTilt(mainLine_slope);
            // Fits a line to the points turned 90° about the centre, which gives a direction
            // estimate for the case where the cloud itself is close to vertical.
            Geometry.GetLinearRegression(data.Select(x => Geometry.RotateToward(x, ellipseCenter, 90f * Mathf.Deg2Rad)).ToList(), out float subLine_slope, out float subLine_origin);

            // Si la pente de la sous-ligne est proche de zero, alors on inverse la ligne principal
            if (Mathf.Abs(Geometry.GetLineTilt(subLine_slope)) < 30f * Mathf.Deg2Rad)
            {
                // A rotated fit under 30° of tilt means the original cloud runs steeply. The main
                // line becomes the perpendicular of that fit, re-anchored through the centre.
                mainLine_slope = -1f / subLine_slope;
                mainLine_origin = ellipseCenter.y - mainLine_slope * ellipseCenter.x;
                mainLine_tilt = Geometry.GetLineTilt(mainLine_slope);
            }

            // width = dist(point, mainLine)
            float ellipseLength = GetEllipseLength_ConfidenceRegion90(data, mainLine_slope, mainLine_origin, ellipseCenter);
            float ellipseWidth = GetEllipseWidth_ConfidenceRegion90(data, mainLine_slope, mainLine_origin);

            // The rotation is the main line's tilt, so A lies along the main line and B across it.
            return new Ellipse(ellipseCenter, ellipseLength, ellipseWidth, mainLine_tilt);
        }
    }
}
