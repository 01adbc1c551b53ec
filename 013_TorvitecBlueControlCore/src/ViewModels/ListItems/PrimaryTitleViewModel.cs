/*
 * List item with a required, fixed title. Two instances are equal when their titles match by
 * ordinal string comparison.
 */
using System;

using Torvitec.App.Core.Models;
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ViewModels.ListItems
{
    public class PrimaryTitleViewModel : BaseItemViewModel, ITitled, IEquatable<PrimaryTitleViewModel>
    {
        public PrimaryTitleViewModel( string title )
        {
            Guard.NotNull( title, nameof( title ) );

            Title = title;
        }

        public string Title { get; }

        public override string ToString() => $"Primary title {Title}";

        public bool Equals( PrimaryTitleViewModel other ) => Title.Equals( other.Title );

        public override bool Equals( object obj ) => obj is PrimaryTitleViewModel other && Equals( other );

        /// <summary>
        /// Combines the runtime type's hash with the title's hash by XOR, so two instances of one
        /// type with equal titles hash alike.
        /// </summary>
        public override int GetHashCode() => GetType().GetHashCode() ^ Title.GetHashCode();
    }
}
