/*
 * Base class for MvvmCross dialog fragments. It inflates the subclass's ContentLayout, and once
 * the view exists it calls two hooks in a fixed order: first UpdateViewReferences to look up
 * views, then CreateBindings, so that bindings can use the references already fetched. Cancelling
 * the dialog dispatches the view model's cancel command, and the generic constraint requires the
 * view model to provide one. FindViewById throws instead of returning null.
 */
using System;
using Android.Content;
using Android.Views;
using AndroidX.Fragment.App;
using Torvitec.App.Android.Exceptions;
using Torvitec.App.Core.ViewModels;
using Torvitec.Core.Input;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;


namespace Torvitec.App.Android.Fragments
{
    public abstract class BaseDialogFragment<TViewModel> : MvxDialogFragment<TViewModel>
        where TViewModel : class, IMvxViewModel, IHasCancelCommand
    {
        protected abstract int ContentLayout { get; }

        /// <summary>
        /// Hides the base property so that it is typed as the Android binding context; the getter
        /// casts, so it throws if a context of another type was set.
        /// </summary>
        public new IMvxAndroidBindingContext BindingContext
        {
            get => (IMvxAndroidBindingContext)base.BindingContext;
            set => base.BindingContext = value;
        }

        protected BaseDialogFragment() { }
        protected BaseDialogFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is inflated without a parent, so no container layout parameters are
            // applied, and the view returned by the base call is discarded.
            var view = inflater.Inflate(ContentLayout, null);
            return view;
        }

        public override void OnViewCreated(View view, global::Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            UpdateViewReferences();
            CreateBindings();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            Commands.Dispatch(ViewModel.CancelCommand);
        }

        protected virtual void UpdateViewReferences()
        {
        }
        protected virtual void CreateBindings()
        {
        }

        protected T FindViewById<T> (int viewId) where T : View
        {
            T view = View.FindViewById<T>(viewId);
            if(view == null)
            {
                throw new ViewNotFoundException($"Unable to find a view of type {typeof(T).Name} with resource id {viewId}");
            }
            return view;
        }
    }
}
