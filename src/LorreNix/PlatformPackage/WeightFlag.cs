/*
 * Reuses PlatformWeightFlag's side and total values without single corners, so a cast between the
 * two enums keeps the same bits.
 */
namespace LorreNix.PlatformPackage
{
    /// <summary>
    /// Enum defining flag value for weight size selection, lacking the usage of HertFlag or RollFlag
    /// to combine usage
    /// </summary>
    public enum WeightFlag
    {
        Front = PlatformWeightFlag.Front,
        Right = PlatformWeightFlag.Right,
        Rear = PlatformWeightFlag.Rear,
        Left = PlatformWeightFlag.Left,
        Total = PlatformWeightFlag.Total
    }
}
