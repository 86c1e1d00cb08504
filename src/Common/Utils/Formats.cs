/*
 * Rounding and formatting helpers for dates and decimals, with extension methods that forward to
 * them. Dates are cut by printing and re-parsing with the invariant culture. Decimals round half
 * away from zero.
 */
using System;
using System.Globalization;

namespace Common.Utils
{
    public static class Formats
    {
        /// <summary>
        /// With this format, FormatDate drops ticks below the millisecond.
        /// </summary>
        public const string DateWithMilliseconds = "yyyy-MM-dd HH:mm:ss.fff";

        /// <summary>The date cut to the precision of the format.</summary>
        public static DateTime FormatDate(DateTime value, string format)
        {
            // For example, 12:00:00.1234567 with DateWithMilliseconds gives 12:00:00.123.
            // ParseExact returns DateTimeKind.Unspecified, so the input's Kind is lost.
            return DateTime.ParseExact(value.ToString(format, CultureInfo.InvariantCulture), format, CultureInfo.InvariantCulture);
        }

        public static decimal FormatDecimal(decimal value, int decimals = 2)
        {
            // 2.345 gives 2.35 and -2.345 gives -2.35.
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>A number held in a string, written with the given decimals; any other text comes back as it is.</summary>
        public static string FormatDecimalString(string value, uint decimals = 2)
        {
            if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal number)) { return value; }

            // "1.005" gives "1.01" and "7" gives "7.00". Null or non-numeric text returns
            // unchanged, since TryParse fails.
            return FormatDecimal(number, (int)decimals).ToString("F" + decimals, CultureInfo.InvariantCulture);
        }
    }

    public static class FormatExtensions
    {
        public static DateTime FormatDate(this DateTime value, string format)
        {
            return Formats.FormatDate(value, format);
        }

        public static decimal FormatDecimal(this decimal value, int decimals = 2)
        {
            return Formats.FormatDecimal(value, decimals);
        }

        public static string FormatDecimalString(this string value, uint decimals = 2)
        {
            return Formats.FormatDecimalString(value, decimals);
        }

        public static string RemoveSpaces(this string value)
        {
            // Null stays null. Only space characters are removed, not tabs or other whitespace.
            return value?.Replace(" ", "");
        }
    }
}
