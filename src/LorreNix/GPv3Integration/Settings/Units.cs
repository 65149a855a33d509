/*
 * Measurement units grouped by quantity, with explicit values 0 to 20, so a stored integer maps to
 * the same unit whatever the member order.
 */
namespace LorreNix.GPv3Integration.Settings
{
    /// <summary>
    /// Enum defining different measuring units supported
    /// </summary>
    public enum Units
    {
        None = 0,

        Length_mm = 1,
        Length_cm = 2,
        Length_m = 3,
        Length_km = 4,

        Time_ms = 5,
        Time_s = 6,
        Time_m = 7,
        Time_h = 8,
        Time_day = 9,

        Speed_ms = 10,
        Speed_kmh = 11,
        Speed_angular = 12, // deg/s

        Mass_g = 13,
        Mass_kg = 14,

        Angle = 15,
        Frequency = 16, // hz
        Percentage = 17,
        Logmar = 18,
        Decimal = 19,

        /// <summary>
        /// Custom = 20 is the highest value; None = 0 is the default.
        /// </summary>
        Custom = 20
    }
}
