/*
 * Platform models with fixed values 0 to 3; None = 0 is the default.
 */
namespace LorreNix.PlatformPackage
{
    /// <summary>
    /// Enum defining platform version compatibility
    /// </summary>
    public enum PlatformModel
    {
        None = 0,
        StaticVR = 1,
        MotionVR = 2,
        MotionVRPlus = 3
    }
}
