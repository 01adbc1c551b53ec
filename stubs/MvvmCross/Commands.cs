// Stands in for MvvmCross (core): MvvmCross.Commands, commands with CanExecute and
// RaiseCanExecuteChanged, synchronous and asynchronous, with and without a parameter.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Base;
using MvvmCross.Logging;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public interface IMvxCommand<T> : IMvxCommand
    {
        void Execute(T parameter);
        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public interface IMvxAsyncCommand<T> : IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter);
    }

    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Handlers here are held strongly and run on the calling thread. MvvmCross keeps
        /// CanExecuteChanged handlers through a command helper, which holds them weakly by default.
        /// It can also raise the event on the UI thread.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();
        public bool CanExecute() => CanExecute(null);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter)) _execute();
        }

        public void Execute() => Execute(null);
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute((T)typeof(T).MakeSafeValueCore(parameter));
        public bool CanExecute() => CanExecute(null);
        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter)) _execute((T)typeof(T).MakeSafeValueCore(parameter));
        }

        public void Execute() => Execute(null);

        public void Execute(T parameter)
        {
            if (CanExecute(parameter)) _execute(parameter);
        }
    }

    /// <summary>
    /// Base of asynchronous commands. A call while CanExecute is false is dropped, as is a second
    /// call while a run is going unless concurrent runs are allowed.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly bool _allowConcurrentExecutions;
        private int _runningExecutions;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions = false)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool IsRunning => _runningExecutions > 0;

        protected abstract bool CanExecuteImpl(object parameter);

        protected abstract Task ExecuteAsyncImpl(object parameter);

        public bool CanExecute(object parameter) => (_allowConcurrentExecutions || !IsRunning) && CanExecuteImpl(parameter);

        public bool CanExecute() => CanExecute(null);

        /// <summary>Fire and forget: a failure is logged, as nobody awaits it.</summary>
        public async void Execute(object parameter)
        {
            try
            {
                await ExecuteAsync(parameter, true).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                if (Mvx.IoCProvider?.TryResolve<IMvxLogProvider>(out var logProvider) == true)
                    logProvider.GetLogFor(GetType()).ErrorException("Command execution failed", exception);
            }
        }

        public void Execute() => Execute(null);

        protected async Task ExecuteAsync(object parameter, bool hideCanceledException)
        {
            if (!CanExecuteImpl(parameter))
                return;
            if (Interlocked.Increment(ref _runningExecutions) > 1 && !_allowConcurrentExecutions)
            {
                Interlocked.Decrement(ref _runningExecutions);
                return;
            }

            RaiseCanExecuteChanged();
            try
            {
                await ExecuteAsyncImpl(parameter).ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (hideCanceledException)
            {
            }
            finally
            {
                Interlocked.Decrement(ref _runningExecutions);
                RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>Nothing here cancels a running command: the token is never cancelled.</summary>
        public MvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : this(() => execute(CancellationToken.None), canExecute, allowConcurrentExecutions)
        {
        }

        public Task ExecuteAsync(object parameter = null) => ExecuteAsync(parameter, false);

        protected override bool CanExecuteImpl(object parameter) => _canExecute == null || _canExecute();

        protected override Task ExecuteAsyncImpl(object parameter) => _execute();
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>Nothing here cancels a running command: the token is never cancelled.</summary>
        public MvxAsyncCommand(Func<T, CancellationToken, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : this(p => execute(p, CancellationToken.None), canExecute, allowConcurrentExecutions)
        {
        }

        public bool CanExecute(T parameter) => CanExecute((object)parameter);

        public void Execute(T parameter) => Execute((object)parameter);

        public Task ExecuteAsync(T parameter) => ExecuteAsync(parameter, false);

        protected override bool CanExecuteImpl(object parameter) => _canExecute == null || _canExecute((T)typeof(T).MakeSafeValueCore(parameter));

        protected override Task ExecuteAsyncImpl(object parameter) => _execute((T)typeof(T).MakeSafeValueCore(parameter));
    }
}
