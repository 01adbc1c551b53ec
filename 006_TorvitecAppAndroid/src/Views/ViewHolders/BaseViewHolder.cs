using System;
using Android.Runtime;
using Android.Views;
using Torvitec.App.Android.Exceptions;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Exceptions;

namespace Torvitec.App.Android.Views.ViewHolders
{
    /// <summary>
    /// Base class for MvvmCross recycler view holders whose data context is a TViewModel.
    /// </summary>
    public abstract class BaseViewHolder<TViewModel> : MvxRecyclerViewHolder
    {
        public TViewModel ViewModel
        {
            // The cast throws if the data context holds an object that is not a TViewModel.
            get => (TViewModel)DataContext;
            set => DataContext = value;
        }

        protected BaseViewHolder(View itemView, IMvxAndroidBindingContext context)
            : base(itemView, context)
        {
            // View references are resolved before any binding exists. CreateBindings is not run
            // here: it is deferred through DelayBind, so the references are already set when it
            // runs.
            UpdateViewReferences();
            this.DelayBind(CreateBindings);
        }

        /// <summary>
        /// JNI constructor for wrapping an existing Java object. It resolves no views and creates
        /// no bindings.
        /// </summary>
        protected BaseViewHolder(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected virtual void UpdateViewReferences()
        {
        }

        protected virtual void CreateBindings()
        {
        }

        /// <summary>
        /// Finds a view in <see cref="MvxRecyclerViewHolder.ItemView"/>s hierarchy by its <paramref name="viewId"/> and casts it to the type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The type of the <see cref="View"/> to cast the view with the given <paramref name="viewId"/>.</typeparam>
        /// <param name="viewId">The identifier of the view to retrieve.</param>
        /// <returns>The view with the given <paramref name="viewId"/> casted to <typeparamref name="T"/>.</returns>
        /// <exception cref="ViewNotFoundException">Thrown if no view with the given <paramref name="viewId"/> exists.</exception>
        protected T FindViewById<T>(int viewId) where T : View
        {
            var view = ItemView.FindViewById<T>(viewId);

            if (view == null)
            {
                throw new ViewNotFoundException($"Unable to find a view of type {typeof(T).Name} with resource id {viewId}");
            }

            return view;
        }

    }
}
