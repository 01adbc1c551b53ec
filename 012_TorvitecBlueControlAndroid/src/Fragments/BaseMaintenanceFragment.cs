/*
 * Base for Android fragments whose view model is connection-aware: it finds the toolbar, shows it
 * with a close indicator whose title follows the view model's Title, and turns a tap on its
 * navigation button into a dispatch of DisconnectCommand. Toolbar must be set by
 * UpdateViewReferences before CreateBindings or SubscribeToolbarNavigationClick dereference it.
 */
using System;
using AndroidX.AppCompat.Widget;
using Torvitec.App.Android.Fragments;
using Resource = Torvitec.BlueControl.Android.Resource;
using Torvitec.BlueControl.Android.Extensions;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.ViewModels;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.Core.Input;
using Android.Views;
using Android.OS;
using Android.Runtime;
using MvvmCross.Platforms.Android.WeakSubscription;

namespace Torvitec.BlueControl.Android.Fragments
{
    public abstract class BaseMaintenanceFragment<TViewModel> : BaseFragment<TViewModel>
        where TViewModel : BaseConnectionAwareViewModel<IConnectionAwareContext>
    {
        /// <summary>
        /// Also added to Disposables, so it is released together with the fragment's other
        /// subscriptions.
        /// </summary>
        private IDisposable _toolbarNavigationClickSubscription;

        protected Toolbar Toolbar { get; set; }

        protected BaseMaintenanceFragment()
        {
        }

        protected BaseMaintenanceFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            SubscribeToolbarNavigationClick();
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            Toolbar
                .SetUpAsCloseIndicator(Context);

            var set = this.CreateBindingSet(ViewModel);

            set.Bind(Toolbar).For(v => v.Title).To(vm => vm.Title);

            set.Apply();
        }

        private void SubscribeToolbarNavigationClick()
        {
            // A weak subscription, so the toolbar's event does not keep this fragment alive.
            _toolbarNavigationClickSubscription = Toolbar
                .WeakSubscribe<Toolbar, Toolbar.NavigationClickEventArgs>(nameof(Toolbar.NavigationClick), OnToolbarNavigationClick);

            Disposables.Add(_toolbarNavigationClickSubscription);
        }

        private void OnToolbarNavigationClick(object sender, Toolbar.NavigationClickEventArgs args)
        {
            // The null-conditional calls make a tap with no view model or no command do nothing.
            ViewModel?.DisconnectCommand
                ?.Dispatch();
        }
    }
}
