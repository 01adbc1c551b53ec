/*
 * Header item with a title fixed at construction and a caption that can be replaced later with
 * change notification.
 */
using Torvitec.App.Core.Models;
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ViewModels.Headers
{
    public class HeaderViewModel : BaseItemViewModel, ITitled, ICaptionable
    {
        private string _caption;

        public string Title { get; }

        public string Caption
        {
            get => _caption;
            set => SetProperty( ref _caption, value );
        }

        public HeaderViewModel( string title, string caption )
        {
            // Both values are checked for null only here. Caption is assigned through its setter,
            // so construction also goes through SetProperty.
            Guard.NotNull( title, nameof( title ) );
            Guard.NotNull( caption, nameof( caption ) );

            Title = title;
            Caption = caption;
        }
    }
}
