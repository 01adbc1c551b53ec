/*
 * Holds the text for one menu number: a description and optional instructions. Equality covers all
 * three values, so two infos with the same number and texts compare equal.
 */
using System;
using System.ComponentModel;
using Torvitec.App.Core.BlueConnect.Api.Model;

namespace Torvitec.BlueControl.Core.Menus.Info
{
    public class MenuInfo : IEquatable<MenuInfo>
    {
        public MenuInfo(MenuNumber number,
                        String description,
                        String instructions = null)
        {
            Number = number;
            Description = description;
            // Null instructions become empty, so readers check for instructions with IsNullOrEmpty
            // and never see null here.
            Instructions = instructions ?? String.Empty;
        }


        public MenuNumber Number { get; }
        public String Description { get; }
        public String Instructions { get; }

        public override String ToString()
        {
            // Without instructions the output is "Number: Description"; with them, the
            // instructions follow in parentheses.
            return String.IsNullOrEmpty(Instructions)
                       ? $"{Number}: {Description}"
                       : $"{Number}: {Description} (Instructions {Instructions})";
        }

        public override Boolean Equals(Object obj)
        {
            return obj is MenuInfo other && Equals(other);
        }

        public Boolean Equals(MenuInfo other)
        {
            if(other is null)
            {
                return false;
            }
            if(ReferenceEquals(this, other))
            {
                return true;
            }
            return Number == other.Number &&
                   Description == other.Description &&
                   Instructions == other.Instructions;
        }

        /// <summary>
        /// Hashes only Number; equal infos always share a Number, so this stays consistent with
        /// Equals, and infos that differ only in text collide.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return Number.GetHashCode();
        }

        /// <summary>
        /// The static Object.Equals handles null on either side before it calls the Equals
        /// override.
        /// </summary>
        public static Boolean operator==(MenuInfo left, MenuInfo right) => Equals(left, right);
        public static Boolean operator!=(MenuInfo left, MenuInfo right) => !Equals(left, right);
    }
}
