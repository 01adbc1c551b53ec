/*
 * Shows a label/value row plus a second pair for the last maintenance, bound to a
 * ValueInfoMaintenanceViewModel. UpdateViewReferences resolves four text views from the item
 * layout, and CreateBindings wires each one to a view model property. All four bindings are
 * one-way, so the row follows later property changes.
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
    public class ValueInfoWithMaintenanceViewHolder : BaseViewHolder<ValueInfoMaintenanceViewModel>
    {
        private TextView Title { get; set; }
        private TextView Value { get; set; }
        private TextView LastMaintenanceLabel { get; set; }
        private TextView LastMaintenanceValue { get; set; }

        public ValueInfoWithMaintenanceViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public ValueInfoWithMaintenanceViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            Title = FindViewById<TextView>(Resource.Id.Title);
            Value = FindViewById<TextView>(Resource.Id.Value);
            LastMaintenanceLabel = FindViewById<TextView>(Resource.Id.LastMaintenanceLabel);
            LastMaintenanceValue = FindViewById<TextView>(Resource.Id.LastMaintenanceValue);
        }

        protected override void CreateBindings()
        {
            // The base bindings are set up before the ones below are added, keeping the same order
            // as the other view holders.
            base.CreateBindings();

            var bindingSet = this.CreateBindingSet<ValueInfoWithMaintenanceViewHolder, ValueInfoMaintenanceViewModel>(ViewModel);

            bindingSet.Bind(Title).For(v => v.BindText()).To(vm => vm.Label).OneWay();
            bindingSet.Bind(Value).For(v => v.BindText()).To(vm => vm.Value).OneWay();
            // The maintenance label comes from the view model, just like its value, so both texts
            // can change with the data.
            bindingSet.Bind(LastMaintenanceLabel).For(v => v.BindText()).To(vm => vm.SinceLastMaintenance).OneWay();
            bindingSet.Bind(LastMaintenanceValue).For(v => v.BindText()).To(vm => vm.SinceLastMaintenanceValue).OneWay();

            bindingSet.Apply();
        }
    }
}
