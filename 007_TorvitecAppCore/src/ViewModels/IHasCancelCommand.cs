using System.Windows.Input;

namespace Torvitec.App.Core.ViewModels
{
    /// <summary>
    /// View model has a cancel command.
    /// </summary>
    public interface IHasCancelCommand
    {
        /// <summary>
        /// Command bound to a cancel action.
        /// </summary>
        ICommand CancelCommand { get; }
    }
}
