/*
 * Shows one read-only text row in a list. The holder looks up its single text view, then binds the
 * view model's Label to it one way, so label changes reach the screen but nothing flows back. The
 * view lookup must happen before the bindings are created, because the binding set targets the
 * stored field.
 */
using System;
using Android.Runtime;
using Android.Views;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

using Android.Widget;


namespace Torvitec.BlueControl.Android.Views.ViewHolders
{
    public class LabelItemViewHolder : BaseViewHolder<LabelItemViewModel>
    {
        #region Fields

        private TextView _textView;

        #endregion Fields

        #region Constructors

        public LabelItemViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        /// <summary>
        /// Constructor the runtime uses to wrap an existing Java object from its native handle.
        /// </summary>
        public LabelItemViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        #endregion Constructors

        protected override void UpdateViewReferences()
        {
            _textView = FindViewById<TextView>(Resource.Id.label_view);
        }

        #region Bindings

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<LabelItemViewHolder, LabelItemViewModel>(ViewModel);
            set.Bind(_textView).To(vm => vm.Label).OneWay();
            set.Apply();
        }

        #endregion
    }
}
