/*
 * Bit flags for the four corner weight sensors; the side and total members are ORs of corner bits.
 */
namespace LorreNix.PlatformPackage
{
    /// <summary>
    /// Enum defining weight flag to determine which sensor to include in weight output computation
    /// </summary>
    public enum PlatformWeightFlag
    {
        FrontLeft = 1 << 0,
        FrontRight = 1 << 1,
        RearRight = 1 << 2,
        RearLeft = 1 << 3,

        /// <summary>
        /// Front = 3, Right = 6, Rear = 12, Left = 9 and Total = 15; (mask &amp; FrontLeft) != 0
        /// tests one sensor.
        /// </summary>
        Front = FrontLeft | FrontRight,
        Right = FrontRight | RearRight,
        Rear = RearRight | RearLeft,
        Left = RearLeft | FrontLeft,
        Total = FrontLeft | FrontRight | RearRight | RearLeft
    }
}
