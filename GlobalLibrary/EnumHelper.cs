/*
 * Turns enum members into display text. GetDescription reads a member's [Description] attribute
 * and falls back to the member name. GetListParam maps each distinct integer value of an enum type
 * to that text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace GlobalLibrary
{
    public static class EnumHelper
    {
        public static Dictionary<int, string> GetListParam<TEnum>() where TEnum : struct, IConvertible
        {
            var enums = new Dictionary<int, string>();
            foreach (Enum value in System.Enum.GetValues(typeof(TEnum)))
            {
                int index = -1;
                // The member name is parsed back to its enum value and unboxed to int, which needs
                // an int-based enum; other underlying types throw InvalidCastException.
                index = (int)System.Enum.Parse(typeof(TEnum), value?.ToString() ?? "", true);
                // Members that share a value keep the first description found.
                if (index != -1 && !enums.ContainsKey(index))
                {
                    enums.Add(index, value.GetDescription());
                }
            }
            return enums;
        }

        public static string GetDescription(this Enum value)
        {
            try
            {
                // GetField returns null for a combined flags value or an undefined number, since
                // its ToString is not a member name, and the catch then yields "".
                DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
                return attributes != null && attributes.Length > 0 ? attributes[0].Description : value.ToString();
            }
            catch
            {
                return "";
            }
        }

    }
}
