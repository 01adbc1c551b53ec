/*
 * Key used by FileIndex to look up a warnings file: a language code plus the control it applies
 * to.
 */
using Torvitec.Core;
using CS = Torvitec.BlueControl.Core.Menus.Concept.Indexing.MenuConceptIndex;
using System;

namespace Torvitec.BlueControl.Core.Device.Api.Warnings.Input
{
    public struct FileIdentifier : IEquatable<FileIdentifier>
    {
        public FileIdentifier(string language, Control supportedControl)
        {
            // Language must not be null; only default(FileIdentifier) can hold a null Language.
            Guard.NotNull(language, nameof(language));

            Language = language;
            SupportedControl = supportedControl;
        }

        public string Language { get; }
        public Control SupportedControl { get; }

        public bool Equals(FileIdentifier other)
        {
            // String == compares ordinally and case-sensitively, so "DE" does not match a "de"
            // entry.
            return Language == other.Language && SupportedControl.Equals(other.SupportedControl);
        }

        public override bool Equals(object obj)
        {
            return obj is FileIdentifier other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Follows Equals by hashing the same two fields, so equal keys land in the same
                // dictionary bucket.
                return ((Language != null ? Language.GetHashCode() : 0) * 397) ^ SupportedControl.GetHashCode();
            }
        }

        public static bool operator ==(FileIdentifier left, FileIdentifier right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(FileIdentifier left, FileIdentifier right)
        {
            return !left.Equals(right);
        }
    }
}
