/*
 * Shows a single title row by binding one text view to the Title of a PrimaryTitleViewModel.
 * UpdateViewReferences looks the text view up, and CreateBindings binds to it, so the lookup must
 * come first.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Android.Binding.BindingContext;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Torvitec.BlueControl.Android.Views.ViewHolders
{
    public class PrimaryTitleViewHolder : BaseViewHolder<PrimaryTitleViewModel>
    {
        private TextView Title { get; set; }

        public PrimaryTitleViewHolder(View itemView, IMvxAndroidBindingContext context)
            : base(itemView, context)
        {

        }

        /// <summary>
        /// Constructor the Xamarin.Android runtime uses to wrap an existing Java object from its
        /// JNI handle.
        /// </summary>
        public PrimaryTitleViewHolder(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {

        }

        protected override void UpdateViewReferences()
        {
            Title = FindViewById<TextView>(Resource.Id.primary_title_textview);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            // OneWay: changes to Title update the displayed text, and nothing the view does is
            // written back.
            this.CreateBindingSet<PrimaryTitleViewHolder, PrimaryTitleViewModel>()
                .Bind(Title).For(v => v.BindText()).To(vm => vm.Title).OneWay()
                .Apply();
        }
    }
}
