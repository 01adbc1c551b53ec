/*
 * Returns the DescriptionAttribute text of the value's enum member, or null.
 */
using System;
using System.ComponentModel;
using System.Linq; 
using System.Reflection;

namespace UTIL.Extensions
{
public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            // Undefined values print as digits and flag combinations as comma lists, so neither
            // names a member and null results.
            var field = value.GetType().GetMember(value.ToString()).FirstOrDefault();

            if (field == null)
            {
                return null;
            }

            var attribs = field.GetCustomAttribute<DescriptionAttribute>();

            return attribs?.Description;
        }
    }
}
