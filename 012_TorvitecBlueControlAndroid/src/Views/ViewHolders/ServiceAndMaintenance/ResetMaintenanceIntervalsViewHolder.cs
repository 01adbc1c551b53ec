/*
 * Binds a row holding a single reset button to ResetMaintenanceIntervalsViewModel, wiring its
 * command and its caption one way.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Views.ViewHolders.ServiceAndMaintenance
{
    public class ResetMaintenanceIntervalsViewHolder : BaseViewHolder<ResetMaintenanceIntervalsViewModel>
    {
        private Button ResetButton { get; set; }
        
        public ResetMaintenanceIntervalsViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public ResetMaintenanceIntervalsViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            // The base lookup runs before the button is found, so this override only adds the
            // button.
            base.UpdateViewReferences();
            
            ResetButton = FindViewById<Button>(Resource.Id.buttonReset);
        }
        
        protected override void CreateBindings()
        {
            base.CreateBindings();
            
            var set = this.CreateBindingSet<ResetMaintenanceIntervalsViewHolder, ResetMaintenanceIntervalsViewModel>();

            // No target property is named, so the command goes to the button's default binding
            // target, its click in MvvmCross, while the next binding sets the caption; both target
            // the same button, so ResetButton must be found before this runs.
            set.Bind(ResetButton)
                .To(vm => vm.ResetCommand)
                .OneWay();

            set.Bind(ResetButton)
                .For(v => v.BindText())
                .To(vm => vm.ButtonText)
                .OneWay();

            set.Apply();
        }
    }
}
