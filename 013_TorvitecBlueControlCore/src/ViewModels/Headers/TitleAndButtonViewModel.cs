/*
 * Single-button list item that also carries a title, which notifies bound views when it changes.
 */
using Torvitec.App.Core.Models;
using Torvitec.BlueControl.Core.ViewModels.ListItems;

namespace Torvitec.BlueControl.Core.ViewModels.Headers
{
    public class TitleAndButtonViewModel : SingleButtonViewModel, ITitled
    {
        private string _title;

        public string Title { get => _title; set => SetProperty( ref _title, value ); }
    }
}
