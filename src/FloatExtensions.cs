using UnityEngine;
using LorreNix.PlatformPackage;

/// <summary>
/// Holds all extensions linked to this script.
/// </summary>
public static class FloatExtensions
{
    /// <summary>
    /// Converts a measurement from meters to centimeters.
    /// </summary>
    /// <param name="num">The number to convert.</param>
    /// <returns><c>num</c> converted to centimeters.</returns>
    public static float FromMetersToCentimeters(this float num)
    {
        return num * 100f;
    }
    /// <summary>
    /// Converts a measurement from centimeters to meters
    /// </summary>
    /// <param name="num">The number to convert.</param>
    /// <returns><c>num</c> converted to meters.</returns>
    public static float FromCentimetersToMeters(this float num)
    {
        return num / 100f;
    }
}
