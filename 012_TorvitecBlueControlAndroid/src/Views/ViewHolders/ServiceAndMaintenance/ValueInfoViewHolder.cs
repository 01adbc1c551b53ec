/*
 * Shows a label/value pair from a ValueInfoViewModel in a list row. UpdateViewReferences resolves
 * the Title and Value text views from the item layout, and CreateBindings binds them to the view
 * model's Label and Value. The binding targets are the properties filled by the lookup, so the
 * lookup must have run first.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.App.Android.Views.ViewHolders;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Torvitec.App.Core.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Torvitec.BlueControl.Android.Views.ViewHolders.ServiceAndMaintenance
{
    public class ValueInfoViewHolder : BaseViewHolder<ValueInfoViewModel>
    {
        private TextView Title { get; set; }
        private TextView Value { get; set; }

        public ValueInfoViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        /// <summary>
        /// Constructor the Xamarin.Android runtime uses to wrap an existing Java object; it only
        /// passes the handle to the base class.
        /// </summary>
        public ValueInfoViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            Title = FindViewById<TextView>(Resource.Id.Title);
            Value = FindViewById<TextView>(Resource.Id.Value);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            var bindingSet = this.CreateBindingSet<ValueInfoViewHolder, ValueInfoViewModel>(ViewModel);

            // One-way, so later changes to Label and Value in the view model are pushed into the
            // row.
            bindingSet.Bind(Title).For(v => v.BindText()).To(vm => vm.Label).OneWay();
            bindingSet.Bind(Value).For(v => v.BindText()).To(vm => vm.Value).OneWay();

            bindingSet.Apply();
        }
    }
}
