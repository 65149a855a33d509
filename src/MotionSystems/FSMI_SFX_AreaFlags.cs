/*
 * Area bit flags, powers of two from 1 to 32, combinable with OR.
 */
namespace MotionSystems
{
	public struct FSMI_SFX_AreaFlags
	{
		public const int FrontLeft = 1;

		public const int FrontRight = 2;

		public const int RearLeft = 4;

		public const int RearRight = 8;

		public const int Aux1 = 16;

		public const int Aux2 = 32;
	}
}
