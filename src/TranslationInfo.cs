using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds informations to make a simple translation.
/// </summary>
public class TranslationInfo
{
    public Directions     Direction;
    public Amplitudes     Amplitude;

    public TranslationInfo(Amplitudes amplitude, Directions direction)
    {
        this.Amplitude      = amplitude;
        this.Direction      = direction;
    }

    public float GetTranslationCm(float patientHeightCm)
    {
        return (0.5527f * patientHeightCm) 
               * Mathf.Sin(this.GetTranslationSwayAngle() * Mathf.Deg2Rad);
    }

    /// <summary>
    /// Returns the sway angle of this translation.
    /// </summary>
    /// <returns>the sway angle of this translation</returns>
    public float GetTranslationSwayAngle()
    {
        switch (this.Amplitude)
        {
            case Amplitudes.Small:
                return 0.7f;
            case Amplitudes.Medium:
                return 1.8f;
            case Amplitudes.Large:
                return 3.2f;
            default:
                throw new KeyNotFoundException();
        }
    }

    /// <summary>
    /// Returns the translation time of this translation, from beginning to end.
    /// </summary>
    /// <returns>the translation time of this translation</returns>
    public float GetTranslationTime()
    {
        switch (this.Amplitude)
        {
            case Amplitudes.Small:
                return 0.25f;
            case Amplitudes.Medium:
                return 0.3f;
            case Amplitudes.Large:
                return 0.4f;
            default:
                throw new KeyNotFoundException();
        }
    }

    public enum Amplitudes
    {
        /// <summary>
        /// 0.7° - 0.25s
        /// </summary>
        Small,
        /// <summary>
        /// 1.8° - 0.30s
        /// </summary>
        Medium,
        /// <summary>
        /// 3.2° - 0.40s
        /// </summary>
        Large
    }

    public enum Directions
    {
        /// <summary>
        /// Forward.
        /// </summary>
        Forward,

        /// <summary>
        /// Backward.
        /// </summary>
        Backward
    }
}
