/*
 * Enum of three sinus effect levels named 2 to 4, with values 0 to 2.
 */
namespace MotionSystems
{
	public enum FSMI_SFX_EffectType
	{
		SinusLevel2,
		SinusLevel3,
		SinusLevel4
	}
}
