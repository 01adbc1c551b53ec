using System.Windows.Input;

namespace Torvitec.App.Core.ViewModels
{
    /// <summary>
    /// View model has a close command.
    /// </summary>
    public interface IHasCloseCommand
    {
        /// <summary>
        /// Command bound to a close action.
        /// </summary>
        ICommand CloseCommand { get; }
    }
}
