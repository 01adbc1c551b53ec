/*
 * Shows a single row with an image and a line of text from a SimpleImageTextlineCellViewModel. The
 * text is always bound. The image comes from one of two named target bindings, and CreateBindings
 * picks which one when the bindings are built.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.ViewModels.SimpleImageTextline;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class SimpleImageTextlineViewHolder : BaseViewHolder<SimpleImageTextlineCellViewModel>
    {
        private ImageView? Icon { get; set; }
        private TextView? Name { get; set; }

        public SimpleImageTextlineViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public SimpleImageTextlineViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        /// <summary>
        /// Both views are looked up by the app's own ids, so the row layout must declare
        /// itemImageView and itemTextLineView.
        /// </summary>
        protected override void UpdateViewReferences()
        {
            Icon = FindViewById<ImageView>(Resource.Id.itemImageView);
            Name = FindViewById<TextView>(Resource.Id.itemTextLineView);
        }

        protected override void CreateBindings()
        {
            IMvxBindingContextOwner owner = this;

            MvxFluentBindingDescriptionSet<SimpleImageTextlineViewHolder, SimpleImageTextlineCellViewModel> set =
                this.CreateBindingSet<SimpleImageTextlineViewHolder, SimpleImageTextlineCellViewModel>(ViewModel);
            set.Bind(Name).To(vm => vm.Textline);

            // The image source is chosen only when the bindings are created. If ImageUri is null
            // at that moment, the byte-based binding stays in place even if ImageUri is set later.
            if (ViewModel.ImageUri != null)
            {
                // "UriImageCountrySelector" and "ByteToImageConverter" name target bindings by
                // string. They must match the names registered for ImageView, or the image will
                // not bind.
                set.Bind(Icon!).For("UriImageCountrySelector")
                    .To(vm => vm.ImageUri);
            }
            else
            {
                set.Bind(Icon!).For("ByteToImageConverter")
                    .To(vm => vm.Image);
            }

            set.Apply();
        }
    }
}
