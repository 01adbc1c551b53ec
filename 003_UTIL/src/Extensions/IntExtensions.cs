/*
 * Looks up a member of Int32 named by the number's decimal text and returns that member's
 * DescriptionAttribute text, or null when no such member or attribute exists.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace UTIL.Extensions
{
    public static class IntExtensions
    {
        public static string GetDescription(this int value)
        {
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
