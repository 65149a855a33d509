/*
 * Settings enums for interface language, unit system, date order, settings file names and the
 * supported platform, steering wheel and force plate devices.
 */
namespace LorreNix.GPv3Integration.Settings
{
    /// <summary>
    /// Application languages definition, see <c>Language.cs</c>
    /// </summary>
    public enum Language
    {
        EN,
        FR
    }

    /// <summary>
    /// Application units systems definition, see <c>UnitSystem.cs</c>
    /// </summary>
    public enum UnitSystem
    {
        METRIC,
        IMPERIAL
    }

    /// <summary>
    /// Application Bank datastorage date formats
    /// </summary>
    public enum DateFormat
    {
        /// <summary>
        /// DMY is zero, so an unset DateFormat reads as day-month-year.
        /// </summary>
        DMY,
        MDY,
        YMD
    }

    /// <summary>
    /// Application settings file default name
    /// </summary>
    public enum AppConfigFile
    {
        AppSettings,
        CurrentBank
    }

    /// <summary>
    /// Enum defining supported platform device
    /// </summary>
    public enum DynamicPlatformDevice
    {
        /// <summary>
        /// NONE = -1 makes MOTIONVR = 0, MOTIONVRPLUS = 1 and MOTIONSYSTEM = 2, so an unset field
        /// holds MOTIONVR, not NONE.
        /// </summary>
        NONE = -1,
        MOTIONVR,
        MOTIONVRPLUS,
        MOTIONSYSTEM
    }

    /// <summary>
    /// Enum defining supported steering wheel device
    /// </summary>
    public enum SteeringWheelDevice
    {
        /// <summary>
        /// The same -1 scheme applies here, so default(SteeringWheelDevice) is THRUSTMASTER_T150.
        /// </summary>
        NONE = -1,
        THRUSTMASTER_T150,
        THRUSTMASTER_FERRARI_458
    }

    /// <summary>
    /// Enum defining supported force plate device
    /// </summary>
    public enum ForcePlateDevice
    {
        /// <summary>
        /// The same -1 scheme applies here, so default(ForcePlateDevice) is KFORCE_PLATES.
        /// </summary>
        NONE = -1,
        KFORCE_PLATES,
        MOTIONVR_PLATES,
        AMTI_PLATE
    }
}
