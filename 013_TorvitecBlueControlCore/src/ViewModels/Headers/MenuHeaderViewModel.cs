/*
 * Immutable header for a menu screen: a required title, an optional caption, and one or two menu
 * numbers.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ViewModels.Headers
{
    public class MenuHeaderViewModel : BaseItemViewModel, ITitled
    {
        public string Title { get; }

        public string Caption { get; }

        public MenuNumber FirstMenuNumber { get; }

        public MenuNumber SecondMenuNumber { get; }

        /// <summary>
        /// This constructor leaves Caption null. The second menu number falls back to the type's
        /// default, which marks a single menu.
        /// </summary>
        public MenuHeaderViewModel( string title, MenuNumber firstMenuNumber, MenuNumber secondMenuNumber = default )
        {
            Guard.NotNull( title, nameof( title ) );

            Title = title;
            FirstMenuNumber = firstMenuNumber;
            SecondMenuNumber = secondMenuNumber;
        }

        /// <summary>
        /// Chains to the other constructor first, so the title is checked before the caption.
        /// </summary>
        public MenuHeaderViewModel( string title, string caption, MenuNumber firstMenuNumber, MenuNumber secondMenuNumber = default )
            : this( title, firstMenuNumber, secondMenuNumber )
        {
            Guard.NotNull( caption, nameof( caption ) );

            Caption = caption;
        }

        /// <summary>
        /// With only a first menu number given, the second stays default and this is false.
        /// </summary>
        public bool IsCombinedMenu => SecondMenuNumber != default;
    }
}
