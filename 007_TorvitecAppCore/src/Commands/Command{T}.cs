using MvvmCross.Base;
using MvvmCross.Commands;

namespace Torvitec.App.Core.Commands
{
	/// <summary>
	/// Represents a command that needs generic parameters.
	/// </summary>
	/// <typeparam name="T">The type name</typeparam>
	public abstract class Command<T> : Command, IMvxCommand<T>
	{
		/// <summary>
		/// Determines whether this command can be executed in its current state.
		/// </summary>
		/// <param name="parameter">The command parameter.</param>
		/// <returns>if <c>true</c> the command can be executed, <c>false</c> otherwise.</returns>
		public sealed override bool CanExecute(object parameter)
		{
			// Null parameters are never executable. Execute(object) goes through this check, so
			// Execute(T) never receives null from it.
			if (parameter == null)
			{
				return false;
			}

			return CanExecute((T)typeof(T).MakeSafeValueCore(parameter));
		}

		/// <summary>
		/// Determines whether this command can be executed in its current state.
		/// </summary>
		/// <param name="parameter">The command parameter.</param>
		/// <returns>if <c>true</c> the command can be executed, <c>false</c> otherwise.</returns>
		public virtual bool CanExecute(T parameter)
		{
			return true;
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="parameter">The command parameter.</param>
		public abstract void Execute(T parameter);

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		public sealed override void Execute(object parameter)
		{
			// When CanExecute fails, Execute silently returns instead of throwing.
			if (!CanExecute(parameter))
			{
				return;
			}

			Execute((T)typeof(T).MakeSafeValueCore(parameter));
		}
	}
}
