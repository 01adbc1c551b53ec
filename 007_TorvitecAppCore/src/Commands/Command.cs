using MvvmCross.Commands;

namespace Torvitec.App.Core.Commands
{
	/// <summary>
	/// Represents a command that doesn't require parameters to be executed.
	/// </summary>
	public abstract class Command : MvxCommandBase, IMvxCommand
	{
		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="parameter">The command parameter.</param>
		public abstract void Execute(object parameter);

		/// <summary>
		/// implement to specify if the command can currently be used
		/// </summary>
		/// <returns>if <c>true</c> the command can be used, <c>false</c> otherwise</returns>
		public virtual bool CanExecute()
		{
			// The parameterless overloads forward null, so overriding the object overloads covers
			// both call forms.
			return this.CanExecute(null);
		}

		/// <summary>
		/// implement to specify if the command can currently be used
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <returns>if <c>true</c> the command can be used, <c>false</c> otherwise</returns>
		public virtual bool CanExecute(object parameter)
		{
			// By default the command is always executable.
			return true;
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		public virtual void Execute()
		{
			this.Execute(null);
		}
	}
}
