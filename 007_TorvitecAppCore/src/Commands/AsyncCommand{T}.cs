using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Commands;

namespace Torvitec.App.Core.Commands
{
	/// <summary>
	/// Represents a command that requires parameters
	/// to be executed asynchronously.
	/// </summary>
	/// <typeparam name="T">The type of the wanted command parameter</typeparam>
	public abstract class AsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>
	{
		/// <summary>
		/// Executes the command asynchronously.
		/// </summary>
		/// <param name="parameter">The command parameter.</param>
		/// <returns>The completion task.</returns>
		protected abstract Task ExecuteAsyncCore(T parameter);

		/// <summary>
		/// Tests the command availability
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <returns>if <c>true</c> the command can be used with this parameter, <c>false</c> otherwise</returns>
		public bool CanExecute(T parameter)
		{
			return base.CanExecute(parameter);
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		public void Execute(T parameter)
		{
			base.Execute(parameter);
		}

		/// <summary>
		/// Executes the command asynchronously.
		/// </summary>
		/// <param name="parameter">The command parameter.</param>
		/// <returns>The completion task.</returns>
		public Task ExecuteAsync(T parameter)
		{
			return base.ExecuteAsync(parameter, false);
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="parameter">The command parameter.</param>
		protected override bool CanExecuteImpl(object parameter)
		{
			// A null parameter always disables the command, so CanExecuteCore is never asked about
			// null, even for a nullable T.
			if (parameter == null)
			{
				return false;
			}

			// The cast throws InvalidCastException if the converted value is not a T.
			var safeParameter = (T)typeof(T).MakeSafeValueCore(parameter);
			return CanExecuteCore(safeParameter);
		}

		/// <summary>
		/// Specifies implementation specific availability on viewmodel. It can be overriden in a derived commmand
		/// implementation to specify command behaviour.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <returns>if <c>true</c> command is available, if not command is not executable.</returns>
		protected virtual bool CanExecuteCore(T parameter)
		{
			return true;
		}

		/// <summary>
		/// Exeuctes the command.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <returns>The task.</returns>
		protected override Task ExecuteAsyncImpl(object parameter)
		{
			// Unlike CanExecuteImpl, there is no null check on this path.
			var safeParameter = (T)typeof(T).MakeSafeValueCore(parameter);
			return ExecuteAsyncCore(safeParameter);
		}

        /// <summary>
        /// Passes false to the MvvmCross base, like the non-generic AsyncCommand.
        /// </summary>
        protected AsyncCommand() : base(false)
        {
        }
    }
}
