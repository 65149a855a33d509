/*
 * Platform state bits. Values 1, 2, 4 and 16 are single flags; ParkModeMask (224) isolates bits 5
 * to 7, whose value is one park code from NoParking (0) to Reserved (224), in steps of 32.
 */
namespace MotionSystems
{
	public struct FSMI_PlatformCurrentState
	{
		public const int AnyPaused = 1;

		public const int ParkingCompleted = 2;

		public const int Offline = 4;

		public const int RefRunCompleted = 16;

		public const int ParkModeMask = 224;

		public const int NoParking = 0;

		public const int SoftParkToCenter = 32;

		public const int SoftParkNormal = 64;

		public const int SoftParkForTransport = 96;

		public const int OperatorParkToCenter = 128;

		public const int OperatorParkNormal = 160;

		public const int OperatorParkForTransport = 192;

		public const int Reserved = 224;
	}
}
