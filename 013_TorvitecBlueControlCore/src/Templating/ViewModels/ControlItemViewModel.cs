/*
 * List item view model that pairs a device Control with a label, taking all behaviour from
 * LabelItemViewModel.
 */
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.ViewModels.ListItems;

namespace Torvitec.BlueControl.Core.Templating.ViewModels
{
    public class ControlItemViewModel : LabelItemViewModel<Control>
    {
        public ControlItemViewModel(Control model, string label)
            : base(model, label)
        {
        }
    }
}
