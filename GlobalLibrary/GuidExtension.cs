/*
 * Extension tests that treat Guid.Empty, and null for nullable Guids, as empty. The IsNotEmpty
 * forms negate the matching IsEmpty overload.
 */
using System;

namespace GlobalLibrary
{
    public static class GuidExtension
    {
        public static bool IsEmpty(this Guid value)
        {
            return value == Guid.Empty;
        }

        public static bool IsEmpty(this Guid? value)
        {
            return !value.HasValue || value.Value == Guid.Empty;
        }

        public static bool IsNotEmpty(this Guid value)
        {
            return !value.IsEmpty();
        }

        public static bool IsNotEmpty(this Guid? value)
        {
            return !value.IsEmpty();
        }
    }
}
