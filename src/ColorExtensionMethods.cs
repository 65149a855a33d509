/*
 * Extension methods that return a copy of a Color or Color32 with one channel replaced and the
 * others left as they were.
 */
using UnityEngine;

public static class ColorExtensionMethods {

	/// <summary>
	/// Color is a struct, so the original value is untouched; chain calls such as
	/// c.WithR(1f).WithA(0.5f) to change several channels.
	/// </summary>
	public static Color WithR(this Color c, float r) {
		return new Color(r, c.g, c.b, c.a);
	}
	
	public static Color WithG(this Color c, float g) {
		return new Color(c.r, g, c.b, c.a);
	}
	
	public static Color WithB(this Color c, float b) {
		return new Color(c.r, c.g, b, c.a);
	}
	
	public static Color WithA(this Color c, float a) {
		return new Color(c.r, c.g, c.b, a);
	}
	
	public static Color32 WithR(this Color32 c, byte r) {
		return new Color32(r, c.g, c.b, c.a);
	}
	
	public static Color32 WithG(this Color32 c, byte g) {
		return new Color32(c.r, g, c.b, c.a);
	}
	
	public static Color32 WithB(this Color32 c, byte b) {
		return new Color32(c.r, c.g, b, c.a);
	}
	
	public static Color32 WithA(this Color32 c, byte a) {
		return new Color32(c.r, c.g, c.b, a);
	}
	
}
