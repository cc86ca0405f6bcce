/*
 * Null-tolerant helpers for values of any type that treat DBNull like null throughout: emptiness
 * checks, text extraction, and int or float conversions that return a default instead of throwing.
 */
using System;
using System.Globalization;

namespace GlobalLibrary
{
    public static class ObjectExtension
    {
        public static bool IsNull(this object value)
        {
            return value == null || value is DBNull;
        }

        public static bool IsNotNull(this object value)
        {
            return !value.IsNull();
        }

        public static bool IsEmpty(this object value)
        {
            // Values whose ToString is blank also count as empty, for example " ".
            return value.IsNull() || string.IsNullOrWhiteSpace(value.ToString());
        }

        public static bool IsNotEmpty(this object value)
        {
            return !value.IsEmpty();
        }

        public static string GetClearText(this object value)
        {
            return value.IsNull() ? "" : value.ToString().Trim();
        }

        public static string GetStringValue(this object value)
        {
            // Unlike GetClearText, this returns null for null or DBNull and does not trim.
            return value.IsNull() ? null : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public static int ToInt(this object value, int defaultValue = 0)
        {
            if (value.IsNull())
            {
                return defaultValue;
            }
            if (value is Enum)
            {
                // Enums convert to their underlying numeric value.
                return Convert.ToInt32(value);
            }
            if (value is string text)
            {
                // Strings are parsed as integers in the current culture, so "12.5" or "abc" fall
                // back to the default.
                return int.TryParse(text.Trim(), out var result) ? result : defaultValue;
            }
            try
            {
                // Other types go through Convert, which rounds to even, so a double of 2.5 gives
                // 2. Types that are not convertible and values that overflow return the default.
                return Convert.ToInt32(value, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static float ToFloat(this object value, float defaultValue = 0)
        {
            if (value.IsNull())
            {
                return defaultValue;
            }
            if (value is string text)
            {
                var number = text.ToDoubleNull();
                return number.HasValue ? (float)number.Value : defaultValue;
            }
            try
            {
                return Convert.ToSingle(value, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
