/*
 * Enum holding two count limits: 4 effects and 8 auxiliary slots.
 */
namespace MotionSystems
{
	public enum FSMI_Defines
	{
		SFX_MaxEffectsCount = 4,
		UserAuxCount = 8
	}
}
