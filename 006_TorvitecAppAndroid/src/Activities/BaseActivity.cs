/*
 * Base class for MvvmCross activities. Every instance, whichever constructor creates it, is
 * registered with the default leak detector. OnCreate resolves the app-state and messenger
 * services and starts observing the process-wide lifecycle, and OnDestroy stops observing it.
 * Permission results are passed to the MAUI platform helper and then announced through the
 * permissions-changed notifier. The activity disposes itself on destroy only when it is finishing.
 */
using System.Collections.Generic;
using AndroidX.Lifecycle;
using Android.OS;
using Android.Views;
using Android.Content.PM;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using Torvitec.App.Android.Exceptions;
using Torvitec.App.Core.Services;
using Torvitec.Core.Collections.ObjectModel;
using Torvitec.Core.Diagnostics;
using Microsoft.Maui.ApplicationModel;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using Torvitec.App.Core.Services.Permissions;

namespace Torvitec.App.Android.Activities
{
    public abstract class BaseActivity<TViewModel> : MvxActivity<TViewModel>, ILifecycleObserver
        where TViewModel : class, IMvxViewModel
    {
        private DisposablesCollection _disposables;
        private IAppStateInfoService _appStateInfoService;
        private IMvxMessenger _messageBus;

        /// <summary>
        /// Created on first read and reused afterwards, so activities that never register a
        /// disposable never allocate the collection.
        /// </summary>
        protected ICollection<IDisposable> Disposables => _disposables ?? (_disposables = new DisposablesCollection(true));

        public new IMvxAndroidBindingContext BindingContext
        {
            // The getter casts the base context, so it throws InvalidCastException if the base
            // holds a context that is not an IMvxAndroidBindingContext.
            get { return (IMvxAndroidBindingContext)base.BindingContext; }
            set { base.BindingContext = value; }
        }

        protected BaseActivity()
        {
            LeakDetection.Default.Track(this);
        }

        /// <summary>
        /// The Android runtime uses this constructor to wrap an existing Java peer. It registers
        /// with the leak detector too, so both creation paths are tracked.
        /// </summary>
        protected BaseActivity(System.IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership)
            : base(ptr, ownership)
        {
            LeakDetection.Default.Track(this);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [global::Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            // MAUI permission requests complete only once this result reaches its platform helper,
            // so that call comes first. Listeners are told about the change only after it.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            
            Mvx.IoCProvider.Resolve<IPermissionsChangedNotifier>().NotifyPermissionsChanged();
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override bool OnSupportNavigateUp()
        {
            // Toolbar up navigation behaves exactly like the back button. Returning true marks the
            // event as handled.
            OnBackPressed();

            return true;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Both services are resolved after base.OnCreate and kept in fields for the rest of
            // the activity's lifetime.
            _appStateInfoService = Mvx.IoCProvider.Resolve<IAppStateInfoService>();
            _messageBus = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            // The process lifecycle outlives any single activity, so the RemoveObserver call in
            // OnDestroy is what keeps this activity from staying reachable through it.
            ProcessLifecycleOwner.Get().Lifecycle.AddObserver(this);
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Attempts to find a view with the given id, but throws a <see cref="ViewNotFoundException"/> if the view could not be found
        /// </summary>
        /// <typeparam name="T">Type of view we're trying to find</typeparam>
        /// <exception cref="ViewNotFoundException"></exception>
        /// <param name="viewId">View id to find</param>
        /// <returns>Instance of view we're looking for</returns>
        protected T SafeFindViewById<T>(int viewId) where T : global::Android.Views.View
        {
            var view = base.FindViewById<T>(viewId);

            // A null result means no view with this id exists in the current content view. The
            // exception message carries the type name and the id so the layout can be located.
            if (view == null)
            {
                throw new ViewNotFoundException($"Unable to find a view of type {typeof(T).Name} with resource id {viewId}");
            }

            return view;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The observer is removed on every destroy, including recreation, because each new
            // instance adds its own observer in OnCreate.
            ProcessLifecycleOwner.Get().Lifecycle.RemoveObserver(this);

            // An activity destroyed for recreation is not disposed here; only a finishing one
            // disposes itself.
            if (IsFinishing)
            {
                Dispose();
            }
        }
    }
}
