/*
 * Binds a view's Click to an ICommand. A click runs the command only while it can execute. The
 * view's Enabled state follows CanExecute and is refreshed whenever a new command is set and
 * whenever the command raises CanExecuteChanged. Both the click subscription and the
 * CanExecuteChanged subscription are weak, so neither the view nor the command keeps this binding
 * reachable, and both are released on dispose.
 */
using System;
using System.Windows.Input;
using Android.Views;
using Torvitec.Core.Disposables;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Binding;
using MvvmCross.WeakSubscription;

namespace Torvitec.App.Android.Bindings.Targets
{
    public class MvxSafeViewClickBinding : MvxAndroidTargetBinding
    {
        private ICommand _command;
        private IDisposable _clickSubscription;
        private IDisposable _canExecuteSubscription;
        private readonly EventHandler<EventArgs> _canExecuteEventHandler;

        protected View View => Target as View;

        public MvxSafeViewClickBinding(View view)
            : base(view)
        {
            _canExecuteEventHandler = OnCanExecuteChanged;
            _clickSubscription = view.WeakSubscribe("Click", ViewOnClick);
        }

        private void ViewOnClick(object sender, EventArgs args)
        {
            if (_command == null) return;
            // CanExecute is checked again on click, because it may have turned false before the
            // view's enabled state was refreshed.
            if (!_command.CanExecute(null)) return;

            _command.Execute(null);
        }

        protected override void SetValueImpl(object target, object value)
        {
            // The previous command's subscription is released first, so an old command can no
            // longer toggle the view.
            _canExecuteSubscription?.Dispose();
            _canExecuteSubscription = null;
            
            _command = value as ICommand;
            if (_command != null)
            {
                _canExecuteSubscription = _command.WeakSubscribe(_canExecuteEventHandler);
            }
                
            RefreshEnabledState();
        }

        private void RefreshEnabledState()
        {
            var view = View;

            if (view == null)
                return;
            
            // With no command, the view is disabled.
            bool isEnabled = false;
            if (_command != null)
                isEnabled = _command.CanExecute(null);

            try
            {
                // The view's Java peer may already be gone when a late CanExecuteChanged arrives;
                // that case is ignored.
                view.Enabled = isEnabled;
            }
            catch (ObjectDisposedException)
            {
                // ignored
            }
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            RefreshEnabledState();
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public override Type TargetValueType => typeof(ICommand);

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // Both subscriptions are released only on explicit disposal, and before the base
                // disposal runs.
                Disposer.Default.DisposeRef(ref _clickSubscription);
                Disposer.Default.DisposeRef(ref _canExecuteSubscription);
            }

            base.Dispose(isDisposing);
        }
    }
}
