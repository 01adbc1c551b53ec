/*
 * Shows a list row holding a single button whose label and tap action come from a
 * SingleButtonViewModel. UpdateViewReferences finds the button in the inflated layout.
 * CreateBindings then attaches both bindings to that same button, so the lookup must come first.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Android.Binding.BindingContext;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Views.ViewHolders
{
    public class SingleButtonViewHolder : BaseViewHolder<SingleButtonViewModel>
    {
        /// <summary>
        /// Layout resource for this row, readable statically before any holder exists.
        /// </summary>
        public static int DefaultLayout => Resource.Layout.view_holder_button;

        public SingleButtonViewHolder(View itemView, IMvxAndroidBindingContext context)
            : base(itemView, context)
        {
        }

        public SingleButtonViewHolder(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        private Button _button;

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();
            _button = FindViewById<Button>(Resource.Id.view_holder_button);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            // Two bindings on one button: the text binding shows ButtonText, and the click binding
            // runs the view model's Command when the button is tapped.
            this.CreateBindingSet<SingleButtonViewHolder, SingleButtonViewModel>()
                .Bind(_button).For(b => b.BindText()).To(vm => vm.ButtonText)
                .Bind(_button).For(b => b.BindClick()).To(vm => vm.Command)
                .Apply();
        }
    }
}
