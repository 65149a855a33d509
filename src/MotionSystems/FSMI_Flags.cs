/*
 * Single-bit int flags, powers of two from 1 to 16, combinable with OR.
 */
namespace MotionSystems
{
	public struct FSMI_Flags
	{
		public const int ShiftLight = 1;
		public const int AbsIsWorking = 2;
		public const int EspIsWorking = 4;
		public const int FrontWheelDrive = 8;
		public const int RearWheelDrive = 16;
	}
}
