/*
 * Returns the DescriptionAttribute text of an enum value, or falls back to the value's name when
 * its field has no such attribute.
 */
using System;
using System.ComponentModel;

namespace Bradelin.Mobile.Plugin.Platform.Helpers
{
        public static class EnumExtensions
        {
            public static string GetDescription(this Enum value)
            {
                var attribute = Attribute.GetCustomAttribute(value.GetType().GetField(value.ToString()), typeof(DescriptionAttribute)) as DescriptionAttribute;
                return attribute?.Description ?? value.ToString();
            }
        }
}
