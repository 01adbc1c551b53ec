/*
 * Shows one device parameter as a label and a value and wires two taps. The hint icon runs the
 * command that shows the parameter's hint, and a tap on the whole cell runs the command that
 * changes the value.
 */
using System;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class DeviceParameterItemViewHolder : BaseViewHolder<DeviceParameterItemViewModel>
    {
        private ImageView _hintIcon;
        private TextView _parameterName;
        private TextView _parameterValue;
        private View _parameterCell;


        public DeviceParameterItemViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public DeviceParameterItemViewHolder(IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            _hintIcon = FindViewById<ImageView>(Resource.Id.parameter_hint_icon);
            _parameterName = FindViewById<TextView>(Resource.Id.parameter_name);
            _parameterValue = FindViewById<TextView>(Resource.Id.parameter_value);
            // This is looked up as a plain View because only its click is bound.
            _parameterCell = FindViewById<View>(Resource.Id.device_parameter_cell);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<DeviceParameterItemViewHolder, DeviceParameterItemViewModel>();
            // Each tap target has its own command, since the icon's click binding is separate from
            // the cell's click binding below.
            set.Bind(_hintIcon).For(i => i.BindClick()).To(vm => vm.TriggerShowDeviceParameterHintCommand);
            set.Bind(_parameterName).To(vm => vm.ParameterLabel);
            // The label and value are display-only here; changes go through
            // TriggerChangeValueCommand instead of text editing.
            set.Bind(_parameterValue).To(vm => vm.ParameterValue);
            set.Bind(_parameterCell).For(v => v.BindClick()).To(vm => vm.TriggerChangeValueCommand);
            set.Apply();
        }
    }
}
