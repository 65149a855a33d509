/*
 * Converts and formats quantities between the metric values the program holds and the unit system
 * chosen in CommonSettings. Each method reads CommonSettings.GetUnitSystem() at call time, so the
 * first call may trigger loading the settings. Input is taken in the unit named by the Units
 * argument, and any system other than METRIC is treated as imperial. ConvertToCurrentUnitSystem
 * and ConvertFromCurrentUnitSystem undo each other case by case.
 * ConvertToCurrentUnitSystemToString produces display text with a unit suffix, and the date
 * methods follow the chosen date order.
 */
using System;
using UnityEngine;

namespace LorreNix.GPv3Integration.Settings
{
    public class Conversion
    {
        /// <summary>
        /// Feet and inches per metre; the same factors are used in both directions.
        /// </summary>
        public static float footConversion = 3.28084f;
        public static float inchConversion = 39.3701f;

        public static float ConvertToCurrentUnitSystem(float value, Units unit)
        {
            // Lengths below km become decimal feet (not feet plus inches), km become miles, m/s
            // become ft/s, km/h become miles per hour, g become ounces and kg become pounds; all
            // other units pass through unchanged. Example: 2540 mm -> 2.54 m -> 8.33 ft.
            if (CommonSettings.GetUnitSystem() != UnitSystem.METRIC)
            {
                switch (unit)
                {
                    case Units.Length_mm:
                        return DistanceConversion_FromMetric(value / 1000);
                    case Units.Length_cm:
                        return DistanceConversion_FromMetric(value / 100);
                    case Units.Length_m:
                        return DistanceConversion_FromMetric(value);
                    case Units.Length_km:
                        return value / 1.60934f;
                    case Units.Speed_ms:
                        return value * footConversion;
                    case Units.Speed_kmh:
                        return value / 1.60934f;
                    case Units.Mass_g:
                        return value * 0.035274f;
                    case Units.Mass_kg:
                        return value * 2.20462f;
                    default:
                        return value;
                }
            }
            return value;
        }

        public static float ConvertFromCurrentUnitSystem(float value, Units unit)
        {
            if (CommonSettings.GetUnitSystem() != UnitSystem.METRIC)
            {
                switch (unit)
                {
                    case Units.Length_mm:
                        // Input is decimal feet: 8.33 ft / 3.28084 = 2.54 m, times 1000 = 2540 mm.
                        return DistanceConversion_FromImperial(value) * 1000;
                    case Units.Length_cm:
                        return DistanceConversion_FromImperial(value) * 100;
                    case Units.Length_m:
                        return DistanceConversion_FromImperial(value);
                    case Units.Length_km:
                        return value * 1.60934f;
                    case Units.Speed_ms:
                        return value / footConversion;
                    case Units.Speed_kmh:
                        return value * 1.60934f;
                    case Units.Mass_g:
                        return value / 0.035274f;
                    case Units.Mass_kg:
                        return value / 2.20462f;
                    default:
                        return value;
                }
            }
            return value;
        }

        public static string ConvertToCurrentUnitSystemToString(float value, Units unit, int decimalCount, string customUnitSuffix = "")
        {
            // Formatted once with "F" precision in the thread's current culture. Metric branches
            // and units with no imperial form reuse this string, while imperial branches format
            // their converted value instead.
            string preFormatStr = value.ToString("F" + decimalCount);
            bool isMetric = CommonSettings.GetUnitSystem() == UnitSystem.METRIC;

            switch (unit)
            {
                case Units.Length_mm:
                    if (!isMetric)
                    {
                        // Imperial lengths from mm to m are shown as whole feet plus inches by
                        // DistanceConversionToString, so decimalCount only affects the inch part.
                        return DistanceConversionToString(value / 1000, decimalCount);
                    }
                    else
                    {
                        return preFormatStr + " mm";
                    }
                case Units.Length_cm:
                    if (!isMetric)
                    {
                        return DistanceConversionToString(value / 100, decimalCount);
                    }
                    else
                    {
                        return preFormatStr + " cm";
                    }
                case Units.Length_m:
                    if (!isMetric)
                    {
                        return DistanceConversionToString(value, decimalCount);
                    }
                    else
                    {
                        return preFormatStr + " m";
                    }
                case Units.Length_km:
                    if (!isMetric)
                    {
                        return (value / 1.60934f).ToString("F" + decimalCount) + " miles";
                    }
                    else
                    {
                        return preFormatStr + " km";
                    }
                // Time, angular speed, angle, frequency and the ratio units have no imperial form
                // and print the same text under either system.
                case Units.Time_ms:
                    return preFormatStr + " ms";
                case Units.Time_s:
                    return preFormatStr + " s";
                case Units.Time_m:
                    return preFormatStr + " min";
                case Units.Time_h:
                    return preFormatStr + " h";
                case Units.Time_day:
                    return preFormatStr + " days";
                case Units.Speed_ms:
                    if (!isMetric)
                    {
                        return (value * footConversion).ToString("F" + decimalCount) + " ft/s";
                    }
                    else
                    {
                        return preFormatStr + " m/s";
                    }
                case Units.Speed_kmh:
                    if (!isMetric)
                    {
                        return (value / 1.60934f).ToString("F" + decimalCount) + " mile/h";
                    }
                    else
                    {
                        return preFormatStr + " km/h";
                    }
                case Units.Speed_angular:
                    return preFormatStr + "°/s";
                case Units.Mass_g:
                    if (!isMetric)
                    {
                        return (value * 0.035274f).ToString("F" + decimalCount) + " once";
                    }
                    else
                    {
                        return preFormatStr + " g";
                    }
                case Units.Mass_kg:
                    if (!isMetric)
                    {
                        return (value * 2.20462f).ToString("F" + decimalCount) + " lbs";
                    }
                    else
                    {
                        return preFormatStr + " kg";
                    }

                case Units.Angle:
                    return preFormatStr + "°";
                case Units.Frequency:
                    return preFormatStr + " Hz";
                case Units.Percentage:
                    return preFormatStr + " %";
                case Units.Logmar:
                    return preFormatStr + " logMAR";
                case Units.Decimal:
                    return preFormatStr + "/10";

                // Custom appends the caller's suffix as given, so the suffix must include any
                // leading space; units not listed here get no suffix at all.
                case Units.Custom:
                    return preFormatStr + customUnitSuffix;

                default:
                    return preFormatStr;
            }
        }
        /// <summary>
        /// Builds a metric length from separate feet and inches fields. It logs an error and
        /// returns -1 as an error marker when the system is metric or the unit is not mm, cm or m,
        /// so callers must check for -1. Example: 5 ft 6 in -&gt; 5/3.28084 + 6/39.3701 = 1.524 +
        /// 0.1524 = 1.676 m, or 1676 mm.
        /// </summary>
        public static float ConvertDistanceFromImperialUnitSystem(float foot, float inch, Units unit)
        {
            if (CommonSettings.GetUnitSystem() == UnitSystem.METRIC)
            {
                Debug.LogError("Error : use ConvertFromCurrentUnitSystem instead");
                return -1;
            }

            switch (unit)
            {
                case Units.Length_mm:
                    return DistanceImperialToMeter(foot, inch) * 1000;
                case Units.Length_cm:
                    return DistanceImperialToMeter(foot, inch) * 100;
                case Units.Length_m:
                    return DistanceImperialToMeter(foot, inch);
                default:
                    Debug.LogError("Error : use ConvertFromCurrentUnitSystem instead");
                    return -1;
            }
        }

        public static string DateToString(DateTime date)
        {
            // Both DMY and any unlisted value give day/month/year.
            switch (CommonSettings.GetDateFormat())
            {
                case DateFormat.MDY:
                    return date.ToString("MM/dd/yyyy");
                case DateFormat.YMD:
                    return date.ToString("yyyy/MM/dd");
                case DateFormat.DMY:
                default:
                    return date.ToString("dd/MM/yyyy");
            }
        }
        public static string DateAndHourToString(DateTime date)
        {
            // MDY and YMD use a 12-hour clock with an AM/PM designator, while DMY uses a 24-hour
            // clock: 14:05 renders as "02:05:00 PM" versus "14:05:00". The "/" separator and the
            // "tt" designator follow the current culture.
            switch (CommonSettings.GetDateFormat())
            {
                case DateFormat.MDY:
                    return date.ToString("MM/dd/yyyy - hh:mm:ss tt");
                case DateFormat.YMD:
                    return date.ToString("yyyy/MM/dd - hh:mm:ss tt");
                case DateFormat.DMY:
                default:
                    return date.ToString("dd/MM/yyyy - HH:mm:ss");
            }
        }
        public static float DistanceImperialToMeter(float foot, float inch)
        {
            return foot / footConversion + inch / inchConversion;
        }

        private static float DistanceConversion_FromMetric(float meters)
        {
            // For non-negative metres this returns the length in decimal feet, and the floored
            // foot value only decides the branch. Example: 1.5 m gives 1.5 * 3.28084 = 4.92 ft.
            float foot = Mathf.Floor(meters * footConversion);
            float inch = (meters - (foot / footConversion)) * inchConversion;

            if (foot < 0) return inch;
            else return (meters * footConversion);
        }
        private static float DistanceConversion_FromImperial(float foot)
        {
            return foot / footConversion;
        }

        private static float Truncate(float value, int decimalCount)
        {
            // Floors to decimalCount places. Example: 0.004 with 2 decimals -> floor(0.4) / 100 =
            // 0.
            return Mathf.Floor(value * Mathf.Pow(10, decimalCount)) / Mathf.Pow(10, decimalCount);
        }

        private static string DistanceConversionToString(float meters, int decimalCount)
        {
            // Splits metres into whole feet and the remaining inches. Example: 1.7 m ->
            // floor(5.577) = 5 ft, and 1.7 - 5/3.28084 = 0.176 m = 6.93 inch, which prints as "5
            // ft 6.93 inch" with 2 decimals.
            float foot = Mathf.Floor(meters * footConversion);
            float inch = (meters - (foot / footConversion)) * inchConversion;

            if (foot < 0) return inch + " inch";

            // When the inches truncate to zero at the requested precision, only the feet are
            // printed. The feet use plain float ToString, not decimalCount.
            if (Truncate(inch, decimalCount) == 0)
            {
                return foot + " ft";
            }
            else
            {
                return foot + " ft " + inch.ToString("F" + decimalCount) + " inch";
            }
        }
    }
}
