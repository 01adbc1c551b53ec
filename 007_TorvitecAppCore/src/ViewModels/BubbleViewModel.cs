/*
 * An item view model with one Enabled flag, set at construction and changed through UpdateState;
 * SetProperty raises a change only when the value differs.
 */
using Torvitec.Core;

namespace Torvitec.App.Core.ViewModels
{
    public class BubbleViewModel : BaseItemViewModel
    {
        private bool _enabled;

        public bool Enabled
        {
            get => _enabled;
            private set => this.SetProperty(ref _enabled, value);
        }

        public BubbleViewModel(bool enabled)
        {
            Enabled = enabled;
        }

        public void UpdateState(bool enabled)
        {
            Enabled = enabled;
        }

    }
}
