/*
 * Gives list statistics. Sum and Average are generic through dynamic, so they work for float and
 * Vector2 alike. Variance and covariance divide by the count, which makes them population
 * statistics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.Math
{
    public static class Probability
    {
        public static T Somme<T>(List<T> data)
        {
            // Operators are resolved at run time from default(T), which is zero for float and the
            // zero vector for Vector2. A T without a + operator fails at run time rather than at
            // compile time.
            dynamic somme = default(T);
            foreach (T val in data)
            {
                somme += val;
            }
            return somme;
        }

        public static T Average<T>(List<T> data)
        {
            return (dynamic)Somme(data) / data.Count;
        }

        public static float Variance(List<float> data)
        {
            if (data == null || data.Count == 0) return 0;

            float mean = Average(data);
            float v = 0;
            foreach (float value in data)
            {
                v += Mathf.Pow((value - mean), 2);
            }
            // Divides by n, not n − 1, so [1, 3] has mean 2 and variance (1+1)/2 = 1.
            return v / data.Count;
        }

        public static float StandardDeviation(List<float> data)
        {
            return Mathf.Sqrt(Variance(data));
        }

        public static float Covariance(List<Vector2> data)
        {
            Vector2 mean = Average(data);
            float v = 0;

            foreach (Vector2 value in data)
            {
                v += (value.x - mean.x) * (value.y - mean.y);
            }

            // Averages the products of deviations over n, and returns 0 for an empty list.
            return data.Count == 0 ? 0 : v / data.Count;
        }
    }
}
