/*
 * Int bit constants; POSITION and MATRIX both equal 4, so a mask cannot tell them apart.
 */
namespace MotionSystems
{
	public struct FSMI_POS_BIT
	{
		public const int STATE = 2;

		public const int POSITION = 4;

		public const int MATRIX = 4;

		public const int MAX_SPEED = 8;

		public const int TRIGGERS = 16;

		public const int AUX = 32;
	}
}
