/*
 * Enum of three park modes; ToCenter is the default 0.
 */
namespace MotionSystems
{
	public enum FSMI_ParkMode
	{
		ToCenter,
		Normal,
		ForTransport
	}
}
