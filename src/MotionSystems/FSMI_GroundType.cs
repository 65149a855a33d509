/*
 * Enum of ground types; the unknown type is the default 0.
 */
namespace MotionSystems
{
	public enum FSMI_GroundType
	{
		UknownGround,
		TarmacGround,
		GrassGround,
		DirtGround,
		GravelGround,
		RumbleStripGround
	}
}
