/*
 * Declares UnityEvent types that carry a Color or three floats.
 */
using UnityEngine.Events;
using UnityEngine;

[System.Serializable]
public class ColorChangedEvent : UnityEvent<Color>
{ }

public class HSVChangedEvent : UnityEvent<float, float, float>
{ }
