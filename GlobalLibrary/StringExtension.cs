/*
 * String helpers that treat null and whitespace as empty. They parse numbers, Guids and dates
 * leniently, returning null or Guid.Empty instead of throwing. GetXmlClearText strips characters
 * outside the XML character range and collapses whitespace.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace GlobalLibrary
{
    public static class StringExtension
    {
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static bool IsNotEmpty(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>Число с десятичной запятой или точкой; null, если это не число</summary>
        public static double? ToDoubleNull(this string value)
        {
            if (value.IsEmpty())
            {
                return null;
            }
            // Spaces are removed and commas become dots, so "1 234,5" parses as 1234.5. A string
            // with both separators, such as "1.234,5", becomes "1.234.5" and yields null.
            var text = value.Trim().Replace(" ", "").Replace(',', '.');
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : (double?)null;
        }

        public static double ToDouble(this string value)
        {
            return value.ToDoubleNull() ?? 0;
        }

        public static Guid ToGuid(this string value, bool withBraces = true)
        {
            if (value.IsEmpty())
            {
                return Guid.Empty;
            }
            // With withBraces, braces are trimmed from both ends, so "{...}" and bare forms parse
            // the same way.
            var text = withBraces ? value.Trim().Trim('{', '}') : value.Trim();
            return Guid.TryParse(text, out var result) ? result : Guid.Empty;
        }

        /// <summary>Текст без символов, недопустимых в XML, и без лишних пробелов</summary>
        public static string GetXmlClearText(this string value)
        {
            if (value == null)
            {
                return "";
            }
            // Keeps tab, line feed, carriage return and the allowed BMP ranges. Surrogate code
            // units D800 to DFFF are removed as well, so characters outside the BMP, such as
            // emoji, disappear.
            var text = Regex.Replace(value, @"[^\u0009\u000A\u000D\u0020-\uD7FF\uE000-\uFFFD]", "");
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        public static DateTime? ToDateTimeFormat(this string value, params string[] formats)
        {
            if (value.IsEmpty())
            {
                return null;
            }
            // The explicit formats are tried first in the invariant culture. Otherwise a general
            // parse in the current culture follows, which accepts a day-month-year string under
            // ru-RU.
            if (DateTime.TryParseExact(value.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                return date;
            }
            return DateTime.TryParse(value.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.None, out date) ? date : (DateTime?)null;
        }
    }
}
