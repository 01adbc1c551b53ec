/*
 * Shows a PackageInfoViewModel in a list row and binds its Title to a text view. The base
 * constructor first calls UpdateViewReferences to find the views and defers CreateBindings until a
 * data context exists. As a result, the bindings always target views that were already found.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.App.Android.Views.ViewHolders
{
    public class PackageInfoViewHolder
        : BaseViewHolder<PackageInfoViewModel>
    {
        protected TextView TitleLabel { get; set; }
        protected ImageView IconView { get; set; }

        public PackageInfoViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public PackageInfoViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();
            // These are framework ids, so the row layout must use android:id/title and
            // android:id/icon. A missing view throws ViewNotFoundException.
            TitleLabel = FindViewById<TextView>(global::Android.Resource.Id.Title);
            IconView = FindViewById<ImageView>(global::Android.Resource.Id.Icon);
        }

        protected override void CreateBindings()
        {
            // The binding set uses the current ViewModel as its source, and Apply activates the
            // Title binding.
            var set = this.CreateBindingSet<PackageInfoViewHolder, PackageInfoViewModel>(ViewModel);

            set.Bind(TitleLabel)
                .For(v => v.Text)
                .To(vm => vm.Title);
            set.Apply();
        }
    }
}
