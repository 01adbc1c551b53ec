/*
 * Pairs a language code with a Control as a value-type key, compared and hashed on both parts, so
 * MenuInfoProvider can look up the name of a menu info file in FileIndex.
 */
using System;
using Torvitec.BlueControl.Core.Device;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Info.IO
{
    public struct FileIdentifier
    {
        public FileIdentifier(String language, Control control)
        {
            // Both parts are required here, so an identifier built through this constructor never
            // holds a null language or control.
            Guard.NotNull(language, nameof(language));
            Guard.NotNull(control, nameof(control));

            Language = language;
            Control = control;
        }

        public String Language { get; }
        public Control Control { get; }

        public Boolean Equals(FileIdentifier other)
        {
            return Language == other.Language &&
                   Control == other.Control;
        }

        public override Boolean Equals(Object obj)
        {
            return obj is FileIdentifier other && Equals(other);
        }

        public override Int32 GetHashCode()
        {
            unchecked
            {
                // The language hash is multiplied by 397 before the XOR so the two parts do not
                // simply cancel out when their hashes match; a missing part counts as 0.
                return ((Language != null ? Language.GetHashCode() : 0) * 397) ^
                       (Control != default ? Control.GetHashCode() : 0);
            }
        }
    }
}
