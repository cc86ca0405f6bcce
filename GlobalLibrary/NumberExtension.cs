using System;
using System.Globalization;

namespace GlobalLibrary
{
    public static class NumberExtension
    {
        public static float Round(this float value, int digits)
        {
            return (float)Math.Round(value, digits);
        }

        public static double ToDouble(this double? value)
        {
            return value ?? 0;
        }

        /// <summary>Число для показа: до трёх знаков после запятой, без лишних нулей</summary>
        public static string ToViewNumber(this float value)
        {
            return Math.Round(value, 3).ToString("0.###", CultureInfo.CurrentCulture);
        }

        /// <summary>Дата для показа и имён файлов: дд.ММ.гггг</summary>
        public static string ToRusDate(this DateTime value)
        {
            return value.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
        }
    }
}
