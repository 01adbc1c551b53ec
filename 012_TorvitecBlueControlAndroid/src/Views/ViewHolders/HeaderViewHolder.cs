/*
 * Shows a header row in a list by binding a title text view and a caption text view to a
 * HeaderViewModel through MvvmCross. UpdateViewReferences finds both views in the item layout.
 * CreateBindings then binds them to the view model, so the lookups need to have run first or the
 * bindings would target null views.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Android.Binding.BindingContext;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Views.ViewHolders
{
    public class HeaderViewHolder : BaseViewHolder<HeaderViewModel>
    {
        /// <summary>
        /// Static, so the layout resource id can be read without a holder instance.
        /// </summary>
        public static int DefaultLayout => Resource.Layout.view_holder_header;

        public HeaderViewHolder(View itemView, IMvxAndroidBindingContext context)
            : base(itemView, context)
        {
        }

        public HeaderViewHolder(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        private TextView _title;
        private TextView _caption;

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            _title = FindViewById<TextView>(Resource.Id.header_title_textview);
            _caption = FindViewById<TextView>(Resource.Id.header_caption_textview);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            // No For() is given, so each text view binds through its default target property;
            // Apply activates both bindings together.
            this.CreateBindingSet<HeaderViewHolder, HeaderViewModel>()
                .Bind(_title).To(vm => vm.Title)
                .Bind(_caption).To(vm => vm.Caption)
                .Apply();
        }
    }
}
