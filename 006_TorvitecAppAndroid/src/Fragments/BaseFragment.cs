/*
 * Base class for MvvmCross fragments. It inflates ContentLayout and, once the view exists, calls
 * UpdateViewReferences before CreateBindings. Its FindViewById throws when a view is missing. It
 * also keeps a lazily created collection of disposables whose lifetime is tied to the fragment's
 * view: each entry is disposed when the view is destroyed.
 */
using System;
using Android.Views;
using Torvitec.App.Android.Exceptions;
using Torvitec.Core.Collections.ObjectModel;

using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;

namespace Torvitec.App.Android.Fragments
{
    public abstract class BaseFragment<TViewModel> : MvxFragment<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        protected abstract int ContentLayout { get; }

        private DisposablesCollection _disposables;
        /// <summary>
        /// Created on first access. Subclasses add their subscriptions or bindings here so that
        /// they end together with the view.
        /// </summary>
        protected System.Collections.Generic.ICollection<IDisposable> Disposables => _disposables ?? (_disposables = new DisposablesCollection(true));

        public new IMvxAndroidBindingContext BindingContext
        {
            get => (IMvxAndroidBindingContext)base.BindingContext;
            set => base.BindingContext = value;
        }

        protected BaseFragment() { }
        protected BaseFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is inflated without a parent, and the view returned by the base call is
            // discarded.
            var view = inflater.Inflate(ContentLayout, null);
            return view;
        }

        public override void OnViewCreated(View view, global::Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            UpdateViewReferences();
            CreateBindings();
        }

        public override void OnDestroyView()
        {
            // Each disposable is disposed and the collection is dropped before base teardown, so
            // the next view gets a fresh collection through the Disposables getter.
            if (_disposables != null)
            {
                foreach (var disposable in _disposables)
                {
                    disposable.Dispose();
                }
                _disposables = null;
            }
            base.OnDestroyView();
        }

        protected virtual void UpdateViewReferences()
        {
        }
        protected virtual void CreateBindings()
        {
        }

        protected T FindViewById<T>(int viewId) where T : View
        {
            T view = View.FindViewById<T>(viewId);
            if (view == null)
            {
                // The message names the expected type and the numeric resource id to help find the
                // wrong layout or id.
                throw new ViewNotFoundException($"Unable to find a view of type {typeof(T).Name} with resource id {viewId}");
            }
            return view;
        }
        
    }
}
