/*
 * Adds Dispatch to commands: it runs Execute only when CanExecute allows the parameter, and it
 * reports whether it ran.
 */
using Torvitec.Core;
using System.Windows.Input;

namespace Torvitec.Core.Input {
  public static class Commands {
    public static bool Dispatch(this ICommand command, object parameter = null) {
      Guard.NotNull(command, nameof(command));

      if (!command.CanExecute(parameter))
        return false;

      command.Execute(parameter);
      return true;
    }
  }
}
