/*
 * Binds one list cell's RelativeLayout to a BubbleViewModel so that the layout's Enabled state
 * follows the view model's Enabled flag.
 */
using System;

using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.Binding.BindingContext;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class BubbleViewHolder : BaseViewHolder<BubbleViewModel>
    {
        private RelativeLayout Bubble { get; set; }

        public BubbleViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context) { }

        /// <summary>
        /// The Android runtime uses this JNI handle constructor when it has to wrap an existing
        /// Java-side instance.
        /// </summary>
        public BubbleViewHolder(IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership) { }

        protected override void UpdateViewReferences()
        {
            // CreateBindings binds this reference, so it has to be set before the bindings are
            // created.
            Bubble = FindViewById<RelativeLayout>(Resource.Id.bubble_layout);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<BubbleViewHolder, BubbleViewModel>();

            set.Bind(Bubble)
                .For(v => v.Enabled)
                .To(vm => vm.Enabled);

            set.Apply();
        }
    }
}
