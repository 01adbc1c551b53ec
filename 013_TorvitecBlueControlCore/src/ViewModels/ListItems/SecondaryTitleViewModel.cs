/*
 * List item with a required title that never changes. Equality compares titles by ordinal string
 * comparison.
 */
using System;

using Torvitec.App.Core.Models;
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ViewModels.ListItems
{
    public class SecondaryTitleViewModel : BaseItemViewModel, ITitled, IEquatable<SecondaryTitleViewModel>
    {
        public SecondaryTitleViewModel( string title )
        {
            Guard.NotNull( title, nameof( title ) );

            Title = title;
        }

        public string Title { get; }

        public override string ToString() => $"Secondary title {Title}";

        public bool Equals( SecondaryTitleViewModel other ) => Title.Equals( other.Title );

        public override bool Equals( object obj ) => obj is SecondaryTitleViewModel other && Equals( other );

        /// <summary>
        /// XORs the runtime type's hash with the title's hash, so equal titles within one type give
        /// the same hash.
        /// </summary>
        public override int GetHashCode() => GetType().GetHashCode() ^ Title.GetHashCode();
    }
}
