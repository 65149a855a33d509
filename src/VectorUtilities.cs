/*
 * Applies one float function to each component and returns a new vector, e.g. Mathf.Abs turns (-1,
 * 2) into (1, 2).
 */
using System;
using UnityEngine;

public static class VectorUtilities
{
    public static Vector2 MapComponents(this Vector2 that, Func<float, float> mapFunc) { return new Vector2(mapFunc(that.x), mapFunc(that.y)); }
    public static Vector3 MapComponents(this Vector3 that, Func<float, float> mapFunc) { return new Vector3(mapFunc(that.x), mapFunc(that.y), mapFunc(that.z)); }
    public static Vector2 WithX(this Vector2 that, float x) { return new Vector2(x, that.y); }
    public static Vector3 WithZ(this Vector2 that, float z) { return new Vector3(that.x, that.y, z); }
}
